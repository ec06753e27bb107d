/*
 * Wraps the server's employee-task endpoints in typed async calls over one injected HttpClient,
 * whose base address the relative "api/EmployeeTask/..." paths rely on. CreateEmployeeTask,
 * UpdateEmployeeTask and DeleteEmployeeTask return the raw HttpResponseMessage for the caller to
 * inspect. Delete and SaveEmployeeTasksFilter pass their response to ToApiResponse. The read
 * methods accept only status 200 and throw on anything else, so callers must catch. A grid filter
 * goes to the server through SaveEmployeeTasksFilter, with its data source request cleared first,
 * and comes back through GetEmployeeTasksFilter.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.EmployeeTasks;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Tasks;

public class EmployeeTaskService
{
    private HttpClient _httpClient;
    public readonly StateContainer _stateContainer;

    public EmployeeTaskService(HttpClient client, ILogger<EmployeeTaskService> logger, StateContainer stateContainer)
    {
        _httpClient = client;
        _stateContainer = stateContainer;
    }
    #region Post methods

    public async Task<HttpResponseMessage> CreateEmployeeTask(EmployeeTaskEditModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/EmployeeTask/CreateEmployeeTask", model);
    }

    public async Task<HttpResponseMessage> UpdateEmployeeTask(EmployeeTaskEditModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/EmployeeTask/UpdateEmployeeTask", model);
    }

    public async Task<HttpResponseMessage> DeleteEmployeeTask(string taskId)
    {
        // The id travels as the JSON request body, so the server receives a quoted JSON string
        // such as "42". Delete further down instead sends an HTTP DELETE with the id in the query
        // string.
        return await _httpClient.PostAsJsonAsync("api/EmployeeTask/DeleteEmployeeTask", taskId);
    }
    #endregion
    #region Get methods
    public async Task<TelerikDataEnvelope<EmployeeTaskViewModel>> GetEmployeeTasksGridModels(EmployeeTaskGridFilterModel filterModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeTask/GetEmployeeTasksGridModels", filterModel);
        // Only exactly 200 counts as success. A 204 or any error status falls through to the
        // exception, whose message names the status, for example "The service returned with status
        // NoContent".
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<EmployeeTaskViewModel>>()!;
        throw new Exception($"The service returned with status {response.StatusCode}");
    }
    
    public async Task<List<EmployeeTaskViewModel>?> GetEmployeeTasksViewModels(EmployeeTaskFilterModel filterModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeTask/GetEmployeeTasksViewModels", filterModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<EmployeeTaskViewModel>>();
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<EmployeeTaskEditModel?> GetEmployeeTaskEditModelById(string taskId)
    {
        var response = await _httpClient.GetAsync("api/EmployeeTask/GetEmployeeTaskEditModelById?taskId=" + taskId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<EmployeeTaskEditModel>();
        // Unlike the grid and list reads above, this exception carries the response body text, so
        // whatever the server wrote on failure reaches the caller as the message.
        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<List<DropdownItem>?> GetTaskStatusSelectors()
    {
        var response = await _httpClient.GetAsync("api/EmployeeTask/GetTaskStatusSelectors");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<IEnumerable<DropdownItem>?> GetCompletedClientTasks(string? clientId)
    {
        // A null clientId concatenates as an empty string, which gives "...?clientId=" with no
        // value.
        var response = await _httpClient.GetAsync("api/EmployeeTask/GetCompletedClientTasks?clientId=" + clientId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    #endregion
    public async Task<ApiResponse<string>> Delete(string id)
    {
        return await (await _httpClient.DeleteAsync("api/EmployeeTask/Delete?id=" + id)).ToApiResponse<string>();
    }

    public async Task<ApiResponse<string>> SaveEmployeeTasksFilter(EmployeeTaskGridFilterModel filterModel)
    {
        // Clearing DataSourceRequest changes the caller's own model, so only the filter criteria
        // are posted, and afterwards the caller's object no longer holds its request. A null model
        // skips this step and is posted as JSON null.
        if(filterModel != null)
            filterModel.DataSourceRequest = null!;
        return await (await _httpClient.PostAsJsonAsync("api/EmployeeTask/SaveEmployeeTasksFilter", filterModel)).ToApiResponse<string>();
    }
    
    public async Task<EmployeeTaskGridFilterModel?> GetEmployeeTasksFilter()
    {
        var response = await _httpClient.GetAsync("api/EmployeeTask/GetEmployeeTasksFilter");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var responseText = await response.Content.ReadAsStringAsync();
            // An empty 200 body means no saved filter and yields null rather than a JSON parse
            // error. Otherwise the body is read a second time as JSON below, which works because
            // GetAsync buffers the response content by default.
            if (responseText.Length == 0) return null;
            return await response.Content.ReadFromJsonAsync<EmployeeTaskGridFilterModel>();
        }
        throw new Exception(await response.Content.ReadAsStringAsync());
    }
}
