/*
 * Wraps the example invoice endpoints, covering invoices, their line items, payments, payment
 * methods, statuses and terms. Write calls return the raw HttpResponseMessage for the caller to
 * check. Read calls use GetFromJsonAsync, which throws HttpRequestException on a non-success
 * status and otherwise deserializes the body. Routes are relative, so the injected client's base
 * address decides which server is called.
 */
using System.Net.Http.Json;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;

namespace QuareVex.Client.Services.Api.Examples;

public class EX_InvoiceService
{
    private readonly HttpClient _httpClient;

    public EX_InvoiceService(HttpClient client)
    {
        _httpClient = client;
    }

    /// <summary>
    /// Posts the whole entity as JSON; create and update differ only in their route.
    /// </summary>
    public async Task<HttpResponseMessage> CreateInvoice(EX_Invoice invoice)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_invoices/createinvoice", invoice);
    }

    public async Task<HttpResponseMessage> UpdateInvoice(EX_Invoice invoice)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_invoices/updateinvoice", invoice);
    }

    public async Task<HttpResponseMessage> CreateInvoiceItem(EX_InvoiceItem invoiceItem)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_invoices/CreateInvoiceItem", invoiceItem);
    }

    public async Task<HttpResponseMessage> DeleteInvoiceItem(string invoiceItemId)
    {
        // The item id is sent twice: once as the itemId query parameter and again as a JSON string
        // body.
        return await _httpClient.PostAsJsonAsync($"api/examples_invoices/DeleteInvoiceItem?itemId={invoiceItemId}", invoiceItemId);
    }
    
    public async Task<EX_Invoice?> GetInvoiceById(string id)
    {
        return await _httpClient.GetFromJsonAsync<EX_Invoice>($"api/examples_invoices/getinvoicebyid?id={id}");
    }
    
    /// <summary>
    /// Returns the items of one invoice; the result is null only if the body is the JSON literal
    /// null.
    /// </summary>
    public async Task<List<EX_InvoiceItem>?> GetInvoiceItemsByInvoiceId(string invoiceId)
    {
        return await _httpClient.GetFromJsonAsync<List<EX_InvoiceItem>>($"api/examples_invoices/getinvoiceitemsbyinvoiceid?invoiceId={invoiceId}");
    }

    public async Task<List<EX_InvoiceReportViewModel>?> GetInvoices()
    {
        return await _httpClient.GetFromJsonAsync<List<EX_InvoiceReportViewModel>>("api/examples_invoices/getinvoices");
    }

    public async Task<EX_InvoiceReportViewModel?> GetInvoiceViewModel(string invoiceId)
    {
        return await _httpClient.GetFromJsonAsync<EX_InvoiceReportViewModel>($"api/examples_invoices/GetInvoiceViewModel?invoiceId={invoiceId}");
    }
    
    public async Task<List<EX_InvoiceStatus>?> GetActiveInvoiceStatuses()
    {
        return await _httpClient.GetFromJsonAsync<List<EX_InvoiceStatus>>("api/examples_invoices/GetActiveInvoiceStatuses");
    }
    
    public async Task<decimal> GetOpenInvoicesTotalAmountByCompany()
    {
        // Reads a bare JSON number; because a decimal cannot be null, a null or non-numeric body
        // makes deserialization throw instead of returning a value.
        return await _httpClient.GetFromJsonAsync<decimal>("api/examples_invoices/GetOpenInvoicesTotalAmountByCompany");
    }
    
    /* INVOICE PAYMENTS */
    public async Task<List<EX_InvoicePaymentMethod>?> GetInvoicePaymentMethods()
    {
        return await _httpClient.GetFromJsonAsync<List<EX_InvoicePaymentMethod>>("api/examples_invoices/GetInvoicePaymentMethods");
    }
    
    public async Task<List<EX_InvoicePayment>?> GetInvoicePayments(string invoiceId)
    {
        return await _httpClient.GetFromJsonAsync<List<EX_InvoicePayment>>($"api/examples_invoices/GetInvoicePayments?invoiceId={invoiceId}");
    }
    
    public async Task<HttpResponseMessage> CreateInvoicePayment(EX_InvoicePayment invoicePayment)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_invoices/CreateInvoicePayment", invoicePayment);
    }

    public async Task<HttpResponseMessage> DeleteInvoicePayment(string invoicePaymentId)
    {
        // The id is sent only in the body, serialized as a JSON string such as "p42", with no
        // query parameter.
        return await _httpClient.PostAsJsonAsync("api/examples_invoices/DeleteInvoicePayment", invoicePaymentId);
    }
    
    /* INVOICE TERMS MANAGEMENT */
    public async Task<List<EX_InvoiceTerm>?> GetOrgInvoiceTerms()
    {
        // The request carries no organization id, so the route alone determines which terms are
        // returned.
        return await _httpClient.GetFromJsonAsync<List<EX_InvoiceTerm>>("api/examples_invoices/GetOrgInvoiceTerms");
    }
    
    
}
