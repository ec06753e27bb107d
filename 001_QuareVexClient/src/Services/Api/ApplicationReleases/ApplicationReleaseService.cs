/*
 * Client-side proxy for the application release endpoints, sending JSON through the injected
 * HttpClient to relative api/ApplicationRelease paths. Three grid calls post a filter and read a
 * data envelope, but only after a 200 response, and throw otherwise. Create, update, delete,
 * release actions and build information pass the raw response to ToApiResponse, and the remaining
 * lookups use GetFromJsonAsync. Create is the only method that changes its argument before
 * sending, by giving it a new id.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.ApplicationReleases
{
    public class ApplicationReleaseService
    {
        /// <summary>
        /// Set once in the constructor; every call in this class shares this client, its base
        /// address and its default headers.
        /// </summary>
        private HttpClient _httpClient;
        public ApplicationReleaseService(HttpClient client, ILogger<ApplicationReleaseService> logger)
        {
            _httpClient = client;
        }

        public async Task<TelerikDataEnvelope<ApplicationReleaseGridViewModel>> GetGrid(ApplicationReleaseGridFilterModel filterModel)
        {
            var response = await _httpClient.PostAsJsonAsync("api/ApplicationRelease/GetGrid", filterModel);
            // A status other than 200 throws with the status in the message, so callers get an
            // exception rather than an empty grid.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ApplicationReleaseGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        public async Task<TelerikDataEnvelope<ApplicationReleaseCommitsGridViewModel>> GetCommitsGrid(ApplicationReleaseCommitsGridFilterModel filterModel)
        {
            var response = await _httpClient.PostAsJsonAsync("api/ApplicationRelease/GetCommitsGrid", filterModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ApplicationReleaseCommitsGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        /// <summary>
        /// Shares its filter and row types with GetCommitsGrid and differs only in the endpoint it
        /// posts to.
        /// </summary>
        public async Task<TelerikDataEnvelope<ApplicationReleaseCommitsGridViewModel>> GetMissingCommitsGrid(ApplicationReleaseCommitsGridFilterModel filterModel)
        {
            var response = await _httpClient.PostAsJsonAsync("api/ApplicationRelease/GetMissingCommitsGrid", filterModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ApplicationReleaseCommitsGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        public async Task<ApiResponse<Application>> Create(ApplicationReleaseEditModel projectModel)
        {
            // The id is created on the client just before posting, overwriting any id the caller
            // set. It stays on the caller's model afterwards, so the caller can read it.
            projectModel.Id = Guid.NewGuid().ToString();
            var response = await (await _httpClient.PostAsJsonAsync("api/ApplicationRelease/Create", projectModel)).ToApiResponse<Application>();
            return response;
        }

        public async Task<ApiResponse<Application>> Update(ApplicationReleaseEditModel projectModel)
        {
            // Unlike Create, this sends the id already on the model unchanged.
            var response = await (await _httpClient.PostAsJsonAsync("api/ApplicationRelease/Update", projectModel)).ToApiResponse<Application>();
            return response;
        }

        public async Task<ApplicationReleaseEditModel> GetById(string id)
        {
            var response = await _httpClient.GetFromJsonAsync<ApplicationReleaseEditModel>("api/ApplicationRelease/GetById?id=" + id);
            return response;
        }

        /// <summary>
        /// Sends the release id as the id query parameter and deserializes the body straight into
        /// ApplicationReleaseWorkItemsModel.
        /// </summary>
        public async Task<ApplicationReleaseWorkItemsModel> GetReleaseWorkItems(string releaseId)
        {
            var response = await _httpClient.GetFromJsonAsync<ApplicationReleaseWorkItemsModel>("api/ApplicationRelease/GetReleaseWorkItems?id=" + releaseId);
            return response;
        }

        public async Task<IEnumerable<DropdownItem>> GetSelectorByClientId(string clientId)
        {
            var response = await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/ApplicationRelease/GetSelectorByClientId?clientId=" + clientId);
            return response;
        }


        public async Task<ApiResponse<string>> Delete(string id)
        {
            var response = await (await _httpClient.DeleteAsync("api/ApplicationRelease/Delete?id=" + id)).ToApiResponse<string>();
            return response;
        }

        public async Task<ApiResponse<string>> ReleaseActions(ReleaseActionsModel releaseActionsModel)
        {
            var response = await (await _httpClient.PostAsJsonAsync("api/ApplicationRelease/ReleaseActions", releaseActionsModel)).ToApiResponse<string>();
            return response;
        }

        public async Task<ReleaseActionDetailsModel> GetReleaseActionDetailsAsync(string id)
        {
            // The method name differs from the path: it calls ReleaseActionDetails, passing the id
            // as the id query parameter.
            var response = await _httpClient.GetFromJsonAsync<ReleaseActionDetailsModel>("api/ApplicationRelease/ReleaseActionDetails?id=" + id);
            return response;
        }

        public async Task<bool> HasMissingCommits(string releaseId)
        {
            // Uses the lowercase query key releaseid, and the body is read as a bare JSON true or
            // false.
            var response = await _httpClient.GetFromJsonAsync<bool>("api/ApplicationRelease/HasMissingCommits?releaseid=" + releaseId);
            return response;
        }

        public async Task<ApplicationReleaseGridViewModel> GetReleaseBuildInformation(ApplicationReleaseGridViewModel release)
        {
            // Only the Data part of the ApiResponse is returned, so any other information it
            // carries is not passed on to the caller.
            var response = (await (await _httpClient.PostAsJsonAsync("api/ApplicationRelease/GetReleaseBuildInformation", release)).ToApiResponse<ApplicationReleaseGridViewModel>()).Data;
            return response;
        }
    }
}
