using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.Tags;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Microsoft.Extensions.Logging;
using QuareVex.Shared.Models.Projects;
using QuareVex.Client.Services.Api.Sprints;

namespace QuareVex.Client.Services.Api.Tags
{
    /// <summary>
    /// Allows interaction with the Tag API server.
    /// </summary>
    public class TagService
    {
        private readonly HttpClient httpClient;

        /// <summary>
        /// Registers an injectable type with a service URI.
        /// </summary>
        /// <param name="client">An <see cref="HttpClient"/> client instance used to communicate to the server.</param>
        /// <param name="logger">An ILogger implementation instance.</param>
        public TagService(HttpClient client, ILogger<SprintService> logger)
        {
            // The logger parameter is accepted for dependency injection but not stored, so nothing
            // in this class logs.
            httpClient = client;
        }

        /// <summary>
        /// Will create an epic tag.
        /// </summary>
        /// <param name="model">EpicTagCreateModel.</param>
        /// <returns>HttpResponseMessage</returns>
        public async Task<HttpResponseMessage> CreateEpicTag(EpicTagCreateModel model)
        {
            // The response is returned as is and never checked here, so a failed create does not
            // throw; callers decide how to handle non-success codes.
            return await httpClient.PostAsJsonAsync("api/Tag/CreateEpicTag", model);
        }

        /// <summary>
        /// Will create an story tag.
        /// </summary>
        /// <param name="model">StoryTagCreateModel.</param>
        /// <returns>HttpResponseMessage</returns>
        public async Task<HttpResponseMessage> CreateStoryTag(StoryTagCreateModel model)
        {
            return await httpClient.PostAsJsonAsync("api/Tag/CreateStoryTag", model);
        }

        /// <summary>
        /// Gets a list of epic tags by the epic id.
        /// </summary>
        /// <param name="epicId">epic id.</param>
        /// <returns>List of  EpicTagViewModel.</returns>
        /// <exception cref="System.Exception"></exception>
        public async Task<List<EpicTagViewModel>> GetEpicTags(string epicId)
        {
            // The id is interpolated without URL encoding, so it must not contain characters such
            // as '&' or '#' that would change the query string.
            HttpResponseMessage response = await httpClient.GetAsync($"api/Tag/GetEpicTags?epicId={epicId}");

            // Only 200 counts as success here; any other status, including other 2xx codes, falls
            // through to the throw.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // An empty list comes back as an empty list, while a JSON null body deserializes
                // to null, so callers may get either.
                return await response.Content.ReadFromJsonAsync<List<EpicTagViewModel>>();
            }
            // The exception message is the raw response body, so what the caller sees depends
            // entirely on what the server wrote.
            throw new System.Exception(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Gets a list of story tags by the story id.
        /// </summary>
        /// <param name="storyId">story id.</param>
        /// <returns>List of StoryTagViewModel.</returns>
        /// <exception cref="System.Exception"></exception>
        public async Task<List<StoryTagViewModel>> GetStoryTags(string storyId)
        {
            HttpResponseMessage response = await httpClient.GetAsync($"api/Tag/GetStoryTags?storyId={storyId}");

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<StoryTagViewModel>>();
            }
            throw new System.Exception(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Gets a list of all tags.
        /// </summary>
        /// <returns>List of TagVieModel.</returns>
        /// <exception cref="System.Exception"></exception>
        public async Task<List<TagViewModel>> GetAllTags()
        {
            HttpResponseMessage response = await httpClient.GetAsync($"api/Tag/GetAllTags");

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<TagViewModel>>();
            }
            throw new System.Exception(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Will delete epic tags based on the epicId.
        /// </summary>
        /// <param name="epicId">epic id.</param>
        /// <returns>HttpResponseMessage</returns>
        public async Task<HttpResponseMessage> DeleteEpicTags(string epicId)
        {
            // Deletion is sent as a GET, so the server endpoint must accept GET for these routes;
            // the response is returned unchecked and callers must inspect the status themselves.
            return await httpClient.GetAsync($"api/Tag/DeleteEpicTags?epicId={epicId}");
        }

        /// <summary>
        /// Will delete story tags based on the storyId.
        /// </summary>
        /// <param name="storyId">story id.</param>
        /// <returns>HttpResponseMessage</returns>
        public async Task<HttpResponseMessage> DeleteStoryTags(string storyId)
        {
            return await httpClient.GetAsync($"api/Tag/DeleteStoryTags?storyId={storyId}");
        }
    }
}
