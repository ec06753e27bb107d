/*
 * Wraps the server's application endpoints as typed async calls over one injected HttpClient,
 * which is the only state the class holds. Each method sends a single request, with any model
 * JSON-encoded in the body or identifiers placed in the query string. Replies are handled in one
 * of three ways: an exact 200 check that throws otherwise, a hand-off to the ToApiResponse
 * extension, or GetFromJsonAsync, which throws on any non-success status. No call depends on
 * another having run first.
 */
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Generic;
using Entities = QuareVex.Shared.Entities;

namespace QuareVex.Client.Services.Api.Applications;

public class ApplicationService
{
    private readonly HttpClient _httpClient;

    public ApplicationService(HttpClient client, ILogger<ApplicationService> logger)
    {
        _httpClient = client;
    }

    /// <summary>
    /// Only an exact 200 OK is read as a grid envelope; any other code, even another 2xx, throws
    /// with the status name, so a 204 gives "The service returned with status NoContent".
    /// </summary>
    public async Task<TelerikDataEnvelope<ApplicationGridViewModel>> GetGrid(ApplicationGridFilterModel filterModel)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Application/GetGrid", filterModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ApplicationGridViewModel>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<ApiResponse<string>> SaveApplicationFilter(ApplicationGridFilterModel filterModel)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Application/SaveApplicationFilter", filterModel);
        return await response.ToApiResponse<string>();
    }

    public async Task<ApplicationGridFilterModel> GetApplicationFilter()
    {
        HttpResponseMessage response = await _httpClient.GetAsync("api/Application/GetApplicationFilter");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // An empty 200 body means no filter is stored and returns null, because deserializing
            // empty content as JSON would throw; the body is read a second time on the next line.
            if ((await response.Content.ReadAsStringAsync()).Length == 0) return null;
            return await response.Content.ReadFromJsonAsync<ApplicationGridFilterModel>();
        }
        // Unlike GetGrid, a failure here throws with the server's response text rather than the
        // status code.
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<TelerikDataEnvelope<ApplicationCommitsGridViewModel>> GetMissingCommitsGrid(ApplicationCommitsGridFilterModel filterModel)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Application/GetMissingCommitsGrid", filterModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ApplicationCommitsGridViewModel>>();
        }
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<ApplicationReleaseWorkItemsModel> GetWorkItemsFromMissingCommits(string applicationId)
    {
        return await _httpClient.GetFromJsonAsync<ApplicationReleaseWorkItemsModel>($"api/Application/GetWorkItemsFromMissingCommits?id={applicationId}");
    }

    public async Task<ApiResponse<Entities.Application>> Create(ApplicationEditModel projectModel)
    {
        // The id is made on the client and written into the caller's model before sending, so the
        // caller can read it afterwards in the 36-character hyphenated form that Guid.ToString
        // gives.
        projectModel.Id = Guid.NewGuid().ToString();
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Application/Create", projectModel);
        return await response.ToApiResponse<Entities.Application>();
    }

    public async Task<ApiResponse<Entities.Application>> Update(ApplicationEditModel projectModel)
    {
        HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Application/Update", projectModel);
        return await response.ToApiResponse<Entities.Application>();
    }

    public async Task<ApplicationEditModel> GetById(string id)
    {
        // GetFromJsonAsync throws HttpRequestException for a non-success status, so any error
        // status surfaces as an exception instead of a null model.
        return await _httpClient.GetFromJsonAsync<ApplicationEditModel>($"api/Application/GetById?id={id}");
    }

    public async Task<IEnumerable<DropdownItem>> GetSelector()
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Application/GetSelector");
    }

    public async Task<IEnumerable<DropdownItem>> GetSelectorByClientId(string clientId)
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Application/GetSelectorByClientId?clientId={clientId}");
    }

    public async Task<IEnumerable<DropdownItem>> GetEnvironmentsSelector(string applicationId)
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Application/GetEnvironmentsSelector?applicationId={applicationId}");
    }

    public async Task<ApiResponse<string>> Delete(string id)
    {
        HttpResponseMessage response = await _httpClient.DeleteAsync($"api/Application/Delete?id={id}");
        return await response.ToApiResponse<string>();
    }
}
