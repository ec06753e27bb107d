/*
 * Fetches invoice data for reports from a web API over HTTP, blocking on each request. Every
 * method decodes the Base64 base URL and appends a fixed endpoint path with the invoice ID and key
 * in the query. It then deserializes the JSON body into the requested type.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;

namespace QuareVex.Shared.ReportViewModels
{
    public class InvoiceReportAPIViewModel
    {
        public EX_Invoice GetInvoice(string invoiceId, string baseApiUrl)
        {
            // A non-success status throws HttpRequestException, which Result surfaces wrapped in
            // an AggregateException.
            return new HttpClient().GetFromJsonAsync<EX_Invoice>(
               $"{ToBaseUrl(baseApiUrl)}api/Examples_Invoices/GetInvoiceByIdAnon?invoiceId={invoiceId}&key=YOUR_API_KEY").Result;
        }

        public List<EX_InvoiceItem> GetInvoiceItems(string invoiceId, string baseApiUrl)
        {
            return new HttpClient().GetFromJsonAsync<List<EX_InvoiceItem>>(
               $"{ToBaseUrl(baseApiUrl)}api/Examples_Invoices/GetInvoiceItemsByInvoiceIdAnon?invoiceId={invoiceId}&key=YOUR_API_KEY").Result;
        }

        public EX_InvoiceReportViewModel GetInvoiceReportViewModel(string invoiceId, string baseApiUrl)
        {
            return new HttpClient().GetFromJsonAsync<EX_InvoiceReportViewModel>(
                $"{ToBaseUrl(baseApiUrl)}api/Examples_Invoices/GetInvoiceReportViewModel?invoiceId={invoiceId}&key=YOUR_API_KEY").Result;
        }

        public List<EX_InvoicePayment> GetInvoicePayments(string invoiceId, string baseApiUrl)
        {
            return new HttpClient().GetFromJsonAsync<List<EX_InvoicePayment>>(
               $"{ToBaseUrl(baseApiUrl)}api/Examples_Invoices/GetInvoicePaymentsByInvoiceIdAnon?invoiceId={invoiceId}&key=YOUR_API_KEY").Result;
        }

        /// <summary>
        /// The decoded UTF-8 text is prefixed directly to the path, so it must end with a slash.
        /// Invalid Base64 throws FormatException.
        /// </summary>
        private string ToBaseUrl(string base64string)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64string);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
