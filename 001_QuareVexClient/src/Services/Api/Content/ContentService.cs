/*
 * Wraps the server's snippet content endpoints. Each method sends one request through the shared
 * HttpClient and calls EnsureSuccessStatusCode, so any non-success status surfaces as an
 * HttpRequestException. Reads then deserialize the JSON body into snippet view, edit or dropdown
 * models, and writes hand back the raw response. No state is kept between calls, so the methods
 * can be called in any order.
 */
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Shared.Models.Content;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Content
{
    public class ContentService
    {
        private readonly HttpClient client;

        public ContentService(HttpClient client, ILogger<ContentService> logger)
        {
            this.client = client;
        }

        public async Task<List<SnippetViewModel>> GetSnippets()
        {
            var response = await client.GetAsync($"api/Content/GetSnippets");
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<SnippetViewModel>>();
        }

        /// <summary>
        /// When typeId is null the interpolation leaves a trailing slash, so the request goes to
        /// GetSnippetSelectors/ with no type segment.
        /// </summary>
        public async Task<List<DropdownItem>> GetSnippetSelectors(string typeId = null)
        {
            var response = await client.GetAsync($"api/Content/GetSnippetSelectors/{typeId}");
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
        }

        public async Task<List<SnippetViewModel>> GetSnippetsByType(string typeId)
        {
            var response = await client.GetAsync($"api/Content/GetSnippetsByType/{typeId}");
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<SnippetViewModel>>();
        }

        public async Task<SnippetViewModel> GetSnippet(string id)
        {
            // The id is placed into the path as-is, without URL escaping, so it must already be a
            // path-safe value; the same holds for every id and typeId routed this way.
            var response = await client.GetAsync($"api/Content/GetSnippet/{id}");
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<SnippetViewModel>();
        }

        public async Task<SnippetEditModel> GetSnippetEditModel(string id)
        {
            var response = await client.GetAsync($"api/Content/GetSnippetEditModel/{id}");
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<SnippetEditModel>();
        }

        /// <summary>
        /// Write methods return the response only after the status check has passed, so callers
        /// receive only success responses and can still read any body the server sent.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSnippet(SnippetEditModel snippet)
        {
            var response = await client.PostAsJsonAsync($"api/Content/CreateSnippet", snippet);
            response.EnsureSuccessStatusCode();
            return response;
        }

        public async Task<HttpResponseMessage> UpdateSnippet(SnippetEditModel snippet)
        {
            // The edit model is sent as the PUT body, so the snippet's identity travels inside the
            // model rather than in the URL.
            var response = await client.PutAsJsonAsync($"api/Content/UpdateSnippet", snippet);
            response.EnsureSuccessStatusCode();
            return response;
        }

        /// <summary>
        /// Deletion is requested with a GET to the delete route, not with an HTTP DELETE.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteSnippet(string id)
        {
            var response = await client.GetAsync($"api/Content/DeleteSnippet/{id}");
            response.EnsureSuccessStatusCode();
            return response;
        }

        public async Task<List<DropdownItem>> GetSnippetTypeSelectors()
        {
            var response = await client.GetAsync($"api/Content/GetSnippetTypeSelectors");
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
        }

    }
}
