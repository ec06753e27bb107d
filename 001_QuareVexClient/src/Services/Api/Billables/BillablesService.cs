/*
 * Sends billable, recurring billable, billable file and billing table requests to the server's
 * Billable endpoints through one injected HttpClient. Methods that send changes return the raw
 * HttpResponseMessage, leaving status checks and body reading to the caller. Lookups require an
 * exact 200 and then deserialize the body, or throw. Several endpoints take a bare identifier as
 * the JSON POST body rather than in the query string, so the request shape differs from method to
 * method and has to match the server.
 */
using System.Net.Http.Json;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using Entities = QuareVex.Shared.Entities;

namespace QuareVex.Client.Services.Api.Billables;

public class BillablesService
{
    private readonly HttpClient _httpClient;
    public readonly StateContainer _stateContainer;

    public BillablesService(HttpClient client, ILogger<BillablesService> logger, StateContainer stateContainer)
    {
        _httpClient = client;
        _stateContainer = stateContainer;
    }

    /// <summary>
    /// The response is returned unchecked: a non-success status does not throw here, so callers
    /// must test IsSuccessStatusCode or the status before trusting the result.
    /// </summary>
    public async Task<HttpResponseMessage> CreateBillable(BillableEditModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/Billable/CreateBillable", model);
    }

    public async Task<HttpResponseMessage> UpdateBillable(BillableEditModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/Billable/UpdateBillable", model);
    }

    public async Task<HttpResponseMessage> DeleteBillable(string billableId)
    {
        // The id is serialized as a JSON string, so an id of abc is sent as the body "abc" with
        // its quotes, not as a form field or query parameter.
        return await _httpClient.PostAsJsonAsync("api/Billable/DeleteBillable", billableId);
    }

    public async Task<HttpResponseMessage> UpdateSupportStoryBillableHours(BillableStoryViewModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/Billable/UpdateSupportStoryBillableHours", model);
    }

    public async Task<List<BillableViewModel>> GetBillableGridModels(BillableGridFilterModel filterModel)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Billable/GetBillableGridModels", filterModel);
        // Exactly 200 is required; a 201 throws "The service returned with status Created", which
        // carries the enum name rather than the number.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<BillableViewModel>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<List<BillableViewModel>> GetBillableViewModelsByTaskId(string taskId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/Billable/GetBillableViewModelsByTaskId?taskId={taskId}");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<BillableViewModel>>();
        }
        // These by-id lookups throw with the response body text as the message, so the server's
        // error wording reaches the caller, unlike the grid methods, which report only the status.
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<List<BillableViewModel>> GetBillableViewModelsByTicketId(string ticketId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/Billable/GetBillableViewModelsByTicketId?ticketId={ticketId}");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<BillableViewModel>>();
        }
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<BillableEditModel> GetBillableEditModelById(string billableId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/Billable/GetBillableEditModelById?billableId={billableId}");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<BillableEditModel>();
        }
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<IEnumerable<DropdownItem>> GetRecurringTypeSelectors()
    {
        HttpResponseMessage response = await _httpClient.GetAsync("api/Billable/GetRecurringTypeSelectors");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<HttpResponseMessage> CreateRecurringBillable(RecurringBillableEditModel model)
    {
        // Recurring billables go to their own create and update endpoints with a
        // RecurringBillableEditModel, and the response is returned unread.
        return await _httpClient.PostAsJsonAsync("api/Billable/CreateRecurringBillable", model);
    }

    public async Task<HttpResponseMessage> UpdateRecurringBillable(RecurringBillableEditModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/Billable/UpdateRecurringBillable", model);
    }

    public async Task<HttpResponseMessage> DeleteRecurringBillable(string billableId)
    {
        // Deleting a recurring billable sends the id in a GET query string, whereas DeleteBillable
        // posts it as a JSON body.
        return await _httpClient.GetAsync($"api/Billable/DeleteRecurringBillable?billableId={billableId}");
    }

    public async Task<RecurringBillableEditModel> GetRecurringBillableEditModelById(string billableId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/Billable/GetRecurringBillableEditModelById?billableId={billableId}");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<RecurringBillableEditModel>();
        }
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<List<RecurringBillableViewModel>> GetRecurringBillableGridModels()
    {
        HttpResponseMessage response = await _httpClient.GetAsync("api/Billable/GetRecurringBillableGridModels");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<RecurringBillableViewModel>>();
        }
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<HttpResponseMessage> CreateBillablesFromRecurring(BillablesFromRecurringCreateModel model)
    {
        // Like the other write calls, the response is returned unread, so any created records or
        // error text must be read from it by the caller.
        return await _httpClient.PostAsJsonAsync("api/Billable/CreateBillablesFromRecurring", model);
    }

    public async Task<List<BillableStoryViewModel>> GetBillableStoryGridModels(BillableGridFilterModel filterModel)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Billable/GetBillableStoryGridModels", filterModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Story grids use the same filter type as GetBillableGridModels but a different
            // endpoint and row type, with the same exact-200 rule.
            return await response.Content.ReadFromJsonAsync<List<BillableStoryViewModel>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<HttpResponseMessage> CreateBillablesFromSupport(BillablesFromSupportCreateModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/Billable/CreateBillablesFromSupport", model);
    }

    public async Task<HttpResponseMessage> CreateBillableFile(Entities.BillableFile file)
    {
        return await _httpClient.PostAsJsonAsync("api/Billable/CreateBillableFile", file);
    }

    public async Task<List<Entities.BillableFile>> GetBillableFiles(string billableId)
    {
        // Files are fetched with POST and a JSON string body, the same shape as DeleteBillable, so
        // the id never appears in the URL.
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Billable/GetBillableFiles", billableId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<Entities.BillableFile>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Hits a separate endpoint from GetBillableFiles with the same JSON string body, returning
    /// view models instead of the stored file entities.
    /// </summary>
    public async Task<List<BillableFileViewModel>> GetBillableFileViewModels(string billableId)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Billable/GetBillableFileViewModels", billableId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<BillableFileViewModel>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<BillableFileViewModel> GetBillableFile(string fileId)
    {
        // The single-file lookup also posts the file id as a JSON string and throws with the
        // status name on anything but 200.
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Billable/GetBillableFile", fileId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<BillableFileViewModel>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<HttpResponseMessage> DeleteBillableFile(string fileId)
    {
        // Removing a file goes through POST with the id as a JSON string body, and the caller
        // receives the response without any status check.
        return await _httpClient.PostAsJsonAsync("api/Billable/DeleteBillableFile", fileId);
    }

    public async Task<List<BillingTableStoryEditModel>> GetBillingTableStories(BillingTableFilterModel filter)
    {
        // The whole filter model is serialized into the body, the result is a list of editable
        // story rows for the billing table, and any status other than 200 throws.
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Billable/GetBillingTableStories", filter);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<List<BillingTableStoryEditModel>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<HttpResponseMessage> UpdateBillingTableStory(BillingTableStoryEditModel model)
    {
        // Saving one edited billing table row returns the raw response, so the caller decides how
        // to handle a rejected update.
        return await _httpClient.PostAsJsonAsync("api/Billable/UpdateBillingTableStory", model);
    }
}
