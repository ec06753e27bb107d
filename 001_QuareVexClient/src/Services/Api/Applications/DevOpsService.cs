/*
 * Queries the server's DevOps endpoints for selector lists and an enabled flag, and starts or
 * checks the develop-into-release and develop-into-deployment merges. Each method is one request
 * through the injected HttpClient, and merges are triggered with GET, with their outcome read
 * through ToApiResponse. The two CanMerge methods turn that outcome into a pair of success flag
 * and first error message. IsMergingDevelopIntoRelease reads the same check endpoint without
 * parsing the body.
 */
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Applications;

public class DevOpsService
{
    private readonly HttpClient _httpClient;

    public DevOpsService(HttpClient client, ILogger<ApplicationService> logger)
    {
        _httpClient = client;
    }

    public async Task<IEnumerable<DropdownItem>> GetTeamProjectsSelector()
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/DevOps/GetTeamProjectsSelector");
    }

    public async Task<IEnumerable<DropdownItem>> GetRepositoriesSelector(string projectId)
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/DevOps/GetRepositoriesSelector?projectId={projectId}");
    }

    public async Task<IEnumerable<DropdownItem>> GetUsersSelector()
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/DevOps/GetUsersSelector");
    }

    public async Task<IEnumerable<DropdownItem>> GetPipelinesSelector(string projectId)
    {
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/DevOps/GetPipelinesSelector?projectId={projectId}");
    }

    public async Task<bool> IsEnabled()
    {
        return await _httpClient.GetFromJsonAsync<bool>("api/DevOps/IsEnabled");
    }

    public async Task<ApiResponse<string>> MergeDevelopIntoRelease(string releaseId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/DevOps/MergeDevelopIntoRelease?id={releaseId}");
        return await response.ToApiResponse<string>();
    }

    public async Task<ApiResponse<string>> MergeDevelopIntoDeployment(string deploymentId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/DevOps/MergeDevelopIntoDeployment?id={deploymentId}");
        return await response.ToApiResponse<string>();
    }

    public async Task<(bool, string)> CanMergeDevelopIntoRelease(string releaseId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/DevOps/CanMergeDevelopIntoRelease?id={releaseId}");
        ApiResponse<string> result = await response.ToApiResponse<string>();
        // Errors listed in the response take precedence, and the first one is returned with false
        // whatever the status code. With none, the flag is just HTTP success, so 200 gives (true,
        // null) and 409 gives (false, null).
        if (result.AdditionalErrors.Any())
        {
            return (false, result.AdditionalErrors.FirstOrDefault());
        }

        return (response.IsSuccessStatusCode, null);
    }

    public async Task<(bool, string)> CanMergeDevelopIntoDeployment(string deploymentId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/DevOps/CanMergeDevelopIntoDeployment?id={deploymentId}");
        ApiResponse<string> result = await response.ToApiResponse<string>();
        if (result.AdditionalErrors.Any())
        {
            return (false, result.AdditionalErrors.FirstOrDefault());
        }

        return (response.IsSuccessStatusCode, null);
    }

    public async Task<bool> IsMergingDevelopIntoRelease(string releaseId)
    {
        HttpResponseMessage response = await _httpClient.GetAsync($"api/DevOps/CanMergeDevelopIntoRelease?id={releaseId}");
        // Reads the same CanMerge endpoint as CanMergeDevelopIntoRelease and inverts its success
        // flag, so any non-2xx reply counts as true and the body is never looked at.
        return response.IsSuccessStatusCode == false;
    }
}
