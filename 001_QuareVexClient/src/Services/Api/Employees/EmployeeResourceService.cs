/*
 * Wraps the server's employee resource endpoints for sprint resources and their allocations,
 * sending every call through the injected HttpClient, whose base address the relative routes
 * depend on. The create, update and delete methods return the raw HttpResponseMessage, so callers
 * must check its status themselves. The read methods accept only a 200 OK reply, deserialize its
 * JSON body and throw for any other status. The class keeps no state beyond the client.
 */
using QuareVex.Shared.Models.EmployeeResources;
using System.Net;
using System.Net.Http.Json;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Employees;

public class EmployeeResourceService
{
    private readonly HttpClient _httpClient;

    public EmployeeResourceService(HttpClient client, ILogger<EmployeeService> logger)
    {
        _httpClient = client;
    }

    /// <summary>
    /// Posts the edit model as JSON and returns the response unread, so a 4xx or 5xx reply comes
    /// back as a normal result rather than an exception.
    /// </summary>
    public async Task<HttpResponseMessage> CreateResource(
        EmployeeSprintResourceEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeResource/CreateResource", model);

        return response;
    }

    public async Task<HttpResponseMessage> UpdateResource(
        EmployeeSprintResourceEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeResource/UpdateResource",model);

        return response;
    }


    /// <summary>
    /// Sends the id as the resourceId query parameter of a GET request and, like the other
    /// mutations, returns the response without checking its status.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteResource(
        string resourceId)
    {
        var response = await _httpClient.GetAsync($"api/EmployeeResource/DeleteResource?resourceId={resourceId}");

        return response;
    }

    /// <summary>
    /// Allocation create and update mirror the resource pair above, posting the allocation edit
    /// model to their own routes.
    /// </summary>
    public async Task<HttpResponseMessage> CreateResourceAllocation(
        EmployeeSprintResourceAllocationEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeResource/CreateResourceAllocation", model);

        return response;
    }

    public async Task<HttpResponseMessage> UpdateResourceAllocation(
        EmployeeSprintResourceAllocationEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeResource/UpdateResourceAllocation", model);

        return response;
    }


    public async Task<HttpResponseMessage> DeleteResourceAllocation(
        string allocationId)
    {
        var response = await _httpClient.GetAsync($"api/EmployeeResource/DeleteResourceAllocation?allocationId={allocationId}");

        return response;
    }

    public async Task<List<EmployeeSprintResourceViewModel>?> GetResourceModels(
        EmployeeResourceFilterModel filterModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/EmployeeResource/GetResourceModels", filterModel);

        // Only status 200 is accepted here; any other code, including other 2xx codes such as 204,
        // reaches the throw below.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // Yields null when the body is the JSON literal null, which is why the return type is
            // nullable.
            var content = await response.Content.ReadFromJsonAsync<List<EmployeeSprintResourceViewModel>>();
            return content;
        }

        // This is the only reader whose exception message includes the status code; the readers
        // below throw an Exception with no message.
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<EmployeeSprintResourceEditModel?> GetResourceEditModelById(
        string resourceId)
    {
        var response = await _httpClient.GetAsync($"api/EmployeeResource/GetResourceEditModelById?resourceId={resourceId}");

        if (response.StatusCode == HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<EmployeeSprintResourceEditModel>();
            return content;
        }

        throw new Exception();
    }

    public async Task<List<EmployeeSprintResourceAllocationViewModel>?> GetResourceAllocationModels(
        string resourceId)
    {
        var response = await _httpClient.GetAsync($"api/EmployeeResource/GetResourceAllocationModels?resourceId={resourceId}");

        if (response.StatusCode == HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<List<EmployeeSprintResourceAllocationViewModel>>();
            return content;
        }

        throw new Exception();
    }
    public async Task<EmployeeSprintResourceAllocationEditModel?> GetResourceAllocationEditModelById(
        string allocationId)
    {
        var response = await _httpClient.GetAsync($"api/EmployeeResource/GetResourceAllocationEditModelById?allocationId={allocationId}");

        if (response.StatusCode == HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<EmployeeSprintResourceAllocationEditModel>();
            return content;
        }

        throw new Exception();
    }

    /// <summary>
    /// GetFromJsonAsync checks the status itself and throws HttpRequestException on a non-success
    /// reply, rather than the plain Exception the other readers throw.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>?> GetEmployeesSelector()
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/EmployeeResource/GetEmployeesSelector");
    }

    public async Task<EmployeeSprintStatsModel?> GetEmployeeSprintStatsModel(string userId, string sprintId)
    {
        // Both ids go into the query string as passed, e.g. userId "u1" and sprintId "s7" produce
        // ...?userId=u1&sprintId=s7.
        var response = await _httpClient.GetAsync($"api/EmployeeResource/GetEmployeeSprintStatsModel?userId={userId}&sprintId={sprintId}");
        if (response.StatusCode == HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<EmployeeSprintStatsModel>();
            return content;
        }

        throw new Exception();
    }
}
