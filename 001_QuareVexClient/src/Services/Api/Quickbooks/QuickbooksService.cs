/*
 * Client-side wrapper over the server's api/Quickbooks endpoints. It covers the authorization
 * handshake (fetch an authorization URL, then post a callback model to the bearer-token endpoint),
 * customer and invoice lookups and edits, dropdown selector lists, invoice PDF download and
 * payment syncing. Every method makes one request through the injected HttpClient and keeps no
 * other state. Error handling differs by method: the two auth calls throw on any non-200 status,
 * and the selector calls fall back to an empty list. The client lookup and the PDF download return
 * null on particular statuses, and the rest either deserialize whatever body arrives or return the
 * raw HttpResponseMessage for the caller to check.
 */
using Intuit.Ipp.Data;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Entities;
using System.Net.Http.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using Telerik.DataSource;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Quickbooks;

namespace QuareVex.Client.Services.Api.Quickbooks;
public class QuickbooksService
{
    HttpClient _client;
    public QuickbooksService(HttpClient client)
    {
        _client = client;
    }

    public async Task<string> GetAuthorizationURL()
    {
        var url = "api/Quickbooks/GetAuthorizationUrl";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<QuickbooksAuthorizationUrl>();
            // Only the AuthorizationUrl string is taken from the reply object, so the caller gets
            // a bare URL.
            return content.AuthorizationUrl;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    /// <summary>
    /// Returns nothing on success; a non-200 reply throws, so finishing without an exception is the
    /// only sign that the server accepted the callback model.
    /// </summary>
    public async Task GetBearerToken(QuickbooksCallbackModel model)
    {
        var url = "api/Quickbooks/GetBearerToken";
        var response = await _client.PostAsJsonAsync(url, model);
        if (response.StatusCode != System.Net.HttpStatusCode.OK)
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    /// <summary>
    /// Do we still have a valid access token for QuickBooks?
    /// </summary>
    public async Task<bool> HasValidAccessToken()
    {
        var url = "api/Quickbooks/HasValidAccessToken";
        var response = await _client.GetAsync(url);
        // The status code is not checked, and the body is read as a JSON boolean whatever the
        // status. An error reply with a non-boolean body therefore makes ReadFromJsonAsync throw a
        // JsonException rather than return false.
        var content = await response.Content.ReadFromJsonAsync<bool>();
        return content;
    }

    public async Task<List<Intuit.Ipp.Data.Customer>> GetCustomers()
    {
        var url = "api/Quickbooks/GetCustomers";
        var response = await _client.GetAsync(url);
        // There is no status check here, so an error body is parsed as if it were the customer
        // list.
        var content = await response.Content.ReadFromJsonAsync<List<Intuit.Ipp.Data.Customer>>();
        return content;
    }

    public async Task<TelerikDataEnvelope<QuickbooksCustomerGridViewModel>> GetCustomerGridModels(QuickbooksCustomersGridFilterModel model)
    {
        var url = "api/Quickbooks/GetCustomerGridModels";
        var response = await _client.PostAsJsonAsync(url, model);
        var content = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<QuickbooksCustomerGridViewModel>>();
        return content;
    }

    public async Task<List<DropdownItem>> GetCustomerSelectors(bool forceRefresh)
    {
        // A bool interpolates as True or False, so forceRefresh true gives
        // api/Quickbooks/GetCustomerSelectors?forceRefresh=True.
        var url = $"api/Quickbooks/GetCustomerSelectors?forceRefresh={forceRefresh}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
            return content;
        }
        else
        {
            // Any non-200 status yields an empty list instead of an exception, so a failed fetch
            // shows up as no choices rather than as an error.
            return new List<DropdownItem>();
        }
    }

    public async Task<List<DropdownItem>> GetTermsSelectors(bool forceRefresh)
    {
        var url = $"api/Quickbooks/GetTermsSelectors?forceRefresh={forceRefresh}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
            return content;
        }
        else
        {
            // Same empty-list fallback as the customer selectors.
            return new List<DropdownItem>();
        }
    }

    public async Task<List<DropdownItem>> GetItemsSelectors(bool forceRefresh)
    {
        var url = $"api/Quickbooks/GetItemsSelectors?forceRefresh={forceRefresh}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
            return content;
        }
        else
        {
            // Same empty-list fallback as the customer selectors.
            return new List<DropdownItem>();
        }
    }

    public async Task<Intuit.Ipp.Data.Customer> GetCustomer(string customerId)
    {
        // customerId is placed in the query unencoded, so it must already be URL-safe.
        var url = $"api/Quickbooks/GetCustomer?customerId={customerId}";
        var response = await _client.GetAsync(url);
        var content = await response.Content.ReadFromJsonAsync<Intuit.Ipp.Data.Customer>();
        return content;
    }

    public async Task<QuickbooksCustomerEditModel> GetCustomerEditModel(string customerId)
    {
        var url = $"api/Quickbooks/GetCustomerEditModel?customerId={customerId}";
        var response = await _client.GetAsync(url);
        var content = await response.Content.ReadFromJsonAsync<QuickbooksCustomerEditModel>();
        return content;
    }

    public async Task<HttpResponseMessage> CreateCustomer(QuickbooksCustomerEditModel model)
    {
        var url = "api/Quickbooks/CreateCustomer";
        var response = await _client.PostAsJsonAsync(url, model);
        // The response itself is returned, so the caller must inspect StatusCode.
        return response;
    }


    public async Task<HttpResponseMessage> UpdateCustomer(QuickbooksCustomerEditModel model)
    {
        var url = "api/Quickbooks/UpdateCustomer";
        var response = await _client.PostAsJsonAsync(url, model);
        // As with create, the response comes back whatever its status.
        return response;
    }

    public async Task<List<Invoice>> GetInvoicesForClient(string clientId)
    {
        var url = $"api/Quickbooks/GetInvoicesForClient?clientId={clientId}";
        var response = await _client.GetAsync(url);
        // The body is read as an invoice list without checking the status first.
        var content = await response.Content.ReadFromJsonAsync<List<Invoice>>();
        return content;
    }

    public async Task<TelerikDataEnvelope<QuickbooksInvoicesGridViewModel>> GetInvoiceGridModels(QuickbooksInvoicesGridFilterModel model)
    {
        var url = "api/Quickbooks/GetInvoiceGridModels";
        var response = await _client.PostAsJsonAsync(url, model);
        var content = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<QuickbooksInvoicesGridViewModel>>();
        return content;
    }

    public async Task<List<QuickbooksInvoicesGridViewModel>> GetClientInvoiceGridModels(QuickbooksInvoicesGridFilterModel model)
    {
        var url = "api/Quickbooks/GetClientInvoiceGridModels";
        var response = await _client.PostAsJsonAsync(url, model);
        var content = await response.Content.ReadFromJsonAsync<List<QuickbooksInvoicesGridViewModel>>();
        return content;
    }

    public async Task<HttpResponseMessage> CreateInvoice(QuickbooksCreateInvoiceModel model)
    {
        var url = "api/Quickbooks/CreateInvoice";
        var response = await _client.PostAsJsonAsync(url, model);
        return response;
    }

    public async Task<HttpResponseMessage> DeleteInvoice(string invoiceId, bool updateBillables)
    {
        // Deletion is a GET, and updateBillables travels as True or False in the query for the
        // server to act on.
        var url = $"api/Quickbooks/DeleteInvoice?invoiceId={invoiceId}&updateBillables={updateBillables}";
        var response = await _client.GetAsync(url);
        
        return response;
    }

    public async Task<HttpResponseMessage> CreateBatchInvoicesFromBillables(List<string> billableIds, bool email, bool sendattachments)
    {
        // The billable ids go in the body as a JSON array while the two flags travel in the query
        // string. For example, email true and sendattachments false give
        // CreateBatchInvoicesFromBillables?email=True&sendattachments=False.
        var url = $"api/Quickbooks/CreateBatchInvoicesFromBillables?email={email}&sendattachments={sendattachments}";
        var response = await _client.PostAsJsonAsync(url, billableIds);
        return response;
    }

    public async Task<HttpResponseMessage> EmailInvoiceToClient(string invoiceId, string email)
    {
        // Only the email is encoded: UrlEncoder escapes characters such as @ and + so the address
        // survives as one query value, while invoiceId is inserted as is.
        var url = $"api/Quickbooks/EmailInvoiceToClient?invoiceId={invoiceId}&email={UrlEncoder.Create().Encode(email)}";
        var response = await _client.GetAsync(url);
        return response;
    }

    public async Task<QuareVex.Shared.Entities.Client> GetClientFromQuickbooksId(string quickbooksCustomerId)
    {
        var url = $"api/Quickbooks/GetClientFromQuickbooksId?quickbooksCustomerId={quickbooksCustomerId}";
        var response = await _client.GetAsync(url);
        // Only 404 is mapped to null, meaning no matching client; any other non-200 status still
        // falls through to deserialization below.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }

        var content = await response.Content.ReadFromJsonAsync<QuareVex.Shared.Entities.Client>();

        return content;
    }

    public async Task<Stream> DownloadInvoicePdf(string invoiceId)
    {
        var url = $"api/Quickbooks/DownloadInvoicePdf?invoiceId={invoiceId}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode != System.Net.HttpStatusCode.OK)
        {
            // Any non-200 status returns null instead of throwing, so callers must null-check the
            // stream.
            return null;
        }

        // The PDF arrives as a JSON value deserialized to byte[], which System.Text.Json reads
        // from a base64 string.
        var content = await response.Content.ReadFromJsonAsync<byte[]>();
        // The bytes are wrapped in a MemoryStream positioned at 0, and the caller owns disposing
        // it.
        var stream = new MemoryStream(content);

        return stream;
    }

    public async Task<HttpResponseMessage> SyncQbPaymentsWithBillables(int daysToSync)
    {
        // This path starts with a slash, so it resolves against the root of the client's
        // BaseAddress host and drops any path the base address has, unlike the relative paths used
        // elsewhere in this class.
        var url = $"/api/Quickbooks/SyncQbPaymentsWithBillables?daysToSync={daysToSync}";
        var response = await _client.GetAsync(url);
        return response;
    }

    public async Task<HttpResponseMessage> SyncQbPaymentsForInvoice(string invoiceTrxId)
    {
        // Same leading-slash resolution as the sync above; invoiceTrxId is sent unencoded in the
        // query.
        var url = $"/api/Quickbooks/SyncQbPaymentsForInvoice?invoiceTrxId={invoiceTrxId}";
        var response = await _client.GetAsync(url);
        return response;
    }
}
