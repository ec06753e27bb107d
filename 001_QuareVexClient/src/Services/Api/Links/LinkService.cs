/*
 * Sends asset link create, update, delete and lookup requests to the api/Links endpoints. Create
 * and update post the edit model and, like delete, return the raw response for the caller to
 * check. The reads differ in how they fail: the project list uses GetFromJsonAsync, which throws
 * HttpRequestException on a non-success status, while the grid and edit-model calls throw a plain
 * Exception for anything but 200.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Links;

namespace QuareVex.Client.Services.Api.Links
{
    public class LinkService
    {
        private HttpClient _httpClient;

        public LinkService(HttpClient client, ILogger<ProjectService> logger)
        {
            _httpClient = client;
        }

        public async Task<HttpResponseMessage> Create(AssetLinkEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Links/Create", model);
        }

        public async Task<HttpResponseMessage> Update(AssetLinkEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Links/Update", model);
        }

        public async Task<HttpResponseMessage> Delete(string linkId)
        {
            // Deletion is sent as a GET with the link id in the query string, and the response is
            // returned unread.
            return await _httpClient.GetAsync($"api/Links/Delete?linkId={linkId}");
        }

        public async Task<List<AssetLinkGridViewModel>> GetLinksByProject(string projectId)
        {
            return await _httpClient.GetFromJsonAsync<List<AssetLinkGridViewModel>>($"api/Links/GetLinksByProject?projectId={projectId}");
        }

        public async Task<TelerikDataEnvelope<AssetLinkGridViewModel>> GetLinkGridModels(AssetLinkGridFilterModel filterModel)
        {
            var request = await _httpClient.PostAsJsonAsync("api/Links/GetLinkGridModels", filterModel);

            if (request.StatusCode == HttpStatusCode.OK)
            {
                return await request.Content.ReadFromJsonAsync<TelerikDataEnvelope<AssetLinkGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
        }

        public async Task<AssetLinkEditModel> GetLinkEditModel(string linkId)
        {
            // The id is posted as a JSON string body, so an id abc goes out as "abc" with the
            // quotes, not as a form or query value.
            var request = await _httpClient.PostAsJsonAsync("api/Links/GetLinkEditModel", linkId);

            if (request.StatusCode == HttpStatusCode.OK)
            {
                return await request.Content.ReadFromJsonAsync<AssetLinkEditModel>();
            }
            else
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
        }
    }
}
