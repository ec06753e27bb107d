/*
 * Wraps the environment endpoints: a filtered grid fetch, create, update, single-item and dropdown
 * reads, and delete. Create, update and delete pass the raw response to the ToApiResponse
 * extension, so callers receive a typed ApiResponse instead of an HttpResponseMessage.
 */
using QuareVex.Shared.Models.Environments;
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Environment;


public class EnvironmentService
{
    private readonly HttpClient _httpClient;

    public EnvironmentService(HttpClient client, ILogger<EnvironmentService> logger)
    {
        _httpClient = client;
    }

    /// <summary>
    /// The filter is sent in a POST body; any reply other than 200 OK throws, with the status in
    /// the message.
    /// </summary>
    public async Task<TelerikDataEnvelope<EnvironmentGridViewModel>?> GetGrid(EnvironmentGridFilterModel filterModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Environment/GetGrid", filterModel);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<EnvironmentGridViewModel>>();
            return content;
        }

        throw new Exception($"The service returned with status {response.StatusCode}"); 
    }

    public async Task<ApiResponse<Shared.Entities.Environment>> Create(EnvironmentEditModel projectModel)
    {
        // The id is assigned on the client before posting and overwrites any value already on the
        // caller's model, so calling Create twice with the same model sends two different ids.
        projectModel.Id = Guid.NewGuid().ToString();
        var response = await _httpClient.PostAsJsonAsync("api/Environment/Create", projectModel);

        return await response.ToApiResponse<Shared.Entities.Environment>();
    }

    public async Task<ApiResponse<Shared.Entities.Environment>> Update(EnvironmentEditModel projectModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Environment/Update", projectModel);

        return await response.ToApiResponse<Shared.Entities.Environment>();
    }

    public async Task<EnvironmentEditModel?> GetById(string id)
    {
        // GetFromJsonAsync throws HttpRequestException if the reply is not a success status.
        return await _httpClient.GetFromJsonAsync<EnvironmentEditModel>($"api/Environment/GetById?id={id}");
    }

    public async Task<IEnumerable<DropdownItem>?> GetSelector()
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Environment/GetSelector");
    }

    public async Task<ApiResponse<string>> Delete(string id)
    {
        // Uses the HTTP DELETE verb, with the id in the query string.
        var response = await _httpClient.DeleteAsync($"api/Environment/Delete?id={id}");

        return await response.ToApiResponse<string>();
    }
}
