using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.Storyboard;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace QuareVex.Client.Services.Api.Storyboard
    {
        public class StoryboardService
        {
            private readonly HttpClient httpClient;

            /// <summary>
            /// The logger is injected but not kept; no method in this class logs.
            /// </summary>
            public StoryboardService(HttpClient client, ILogger<StoryboardService> logger)
            {
                httpClient = client;
            }

            /// <summary>
            /// Gets a list of storyboard stories using the global search criteria.
            /// </summary>
            /// <param name="filterModel">The <see cref="StoryboardGlobalSearchFilterModel"/> used to retrieve the stories.</param>
            /// <returns>TelerikDataEnvelope of StoryboardGlobalSearchGridViewModel</returns>
            /// <exception cref="Exception"></exception>
            public async Task<TelerikDataEnvelope<StoryboardGlobalSearchGridViewModel>> GetStoriesGlobalSearchGrid(StoryboardGlobalSearchFilterModel filterModel)
            {
            // Only an exact 200 is accepted; the thrown message carries just the status code, not
            // the response body, unlike the other throwing methods here.
            var response = await httpClient.PostAsJsonAsync($"api/storyboard/GetStoriesGlobalSearchGrid", filterModel);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<StoryboardGlobalSearchGridViewModel>>();
            }
            throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Gets a list of storyboard story comments using the global search criteria.
        /// </summary>
        /// <param name="filterModel">The <see cref="StoryboardGlobalSearchFilterModel"/> used to retrieve the comments.</param>
        /// <returns>ApiResponse<List<StoryboardGlobalSearchGridViewModel>></returns>
        public async Task<ApiResponse<List<StoryboardGlobalSearchGridViewModel>>> GetStoryCommentsGlobalSearch(StoryboardGlobalSearchFilterModel filterModel)
        {
            var response = await httpClient.PostAsJsonAsync($"api/storyboard/GetStoryCommentsGlobalSearch", filterModel);

            // ToApiResponse wraps the result, so this method reports failure through the returned
            // ApiResponse rather than throwing on a non-200 status.
            return await response.ToApiResponse<List<StoryboardGlobalSearchGridViewModel>>();
        }

        /// <summary>
        /// Gets a list of storyboard files using the global search criteria.
        /// </summary>
        /// <param name="filterModel">The <see cref="StoryboardGlobalSearchFilterModel"/> used to retrieve the story files.</param>
        /// <returns>ApiResponse<List<StoryboardGlobalSearchGridViewModel>></returns>
        public async Task<ApiResponse<List<StoryboardGlobalSearchGridViewModel>>> GetStoryFilesGlobalSearch(StoryboardGlobalSearchFilterModel filterModel)
        {
            var response = await httpClient.PostAsJsonAsync($"api/storyboard/GetStoryFilesGlobalSearch", filterModel);

            return await response.ToApiResponse<List<StoryboardGlobalSearchGridViewModel>>();
        }

        /// <summary>
        /// Gets a list of storyboard story todos using the global search criteria.
        /// </summary>
        /// <param name="filterModel">The <see cref="StoryboardGlobalSearchFilterModel"/> used to retrieve the todos.</param>
        /// <returns>ApiResponse<List<StoryboardGlobalSearchGridViewModel>></returns>
        public async Task<ApiResponse<List<StoryboardGlobalSearchGridViewModel>>> GetStoryTodosGlobalSearch(StoryboardGlobalSearchFilterModel filterModel)
        {
            var response = await httpClient.PostAsJsonAsync($"api/storyboard/GetStoryTodosGlobalSearch", filterModel);

            return await response.ToApiResponse<List<StoryboardGlobalSearchGridViewModel>>();
        }
        /// <summary>
        /// Gets a list of storyboard stories using the given filter.
        /// </summary>
        /// <param name="filterModel">The <see cref="StoryboardFilterModel"/> used to retrieve the board stories.</param>
        /// <returns>ApiResponse<List<ProjectStoryEditModel>></returns>
        public async Task<ApiResponse<List<ProjectStoryEditModel>>> GetTaskboardStories(StoryboardFilterModel filterModel)
        {
            // This calls GetStoryboardStories even though the method is named GetTaskboardStories;
            // keep the route in step with the server rather than the method name.
            var response = await httpClient.PostAsJsonAsync($"api/storyboard/GetStoryboardStories", filterModel);

            return await response.ToApiResponse<List<ProjectStoryEditModel>>();
        }

        /// <summary>
        /// Gets a list of story status selectors.
        /// </summary>
        /// <returns>List<DropdownItem></returns>
        /// <exception cref="Exception"></exception>
        public async Task<List<DropdownItem>> GetStoryStatusSelectors()
        {
            HttpResponseMessage response = await httpClient.GetAsync("api/Storyboard/GetStoryStatusSelectors");

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
            }
            // The server's error body becomes the exception message, so a blank body yields an
            // exception with an empty message.
            throw new Exception(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Saves the user's storyboard filter selection
        /// </summary>
        /// <param name="filterModel">The <see cref="StoryboardFilterModel"/>StoryboardFilterModel</param>
        /// <returns>ApiResponse<string></returns>
        public async Task<ApiResponse<string>> SaveStoryboardFilter(StoryboardFilterModel filterModel)
        {
            var response = await httpClient.PostAsJsonAsync($"api/storyboard/SaveStoryboardFilter", filterModel);

            return await response.ToApiResponse<string>();
        }

        /// <summary>
        /// Gets the StoryboardFilterModel for the requesting user.
        /// </summary>
        /// <returns>StoryboardFilterModel</returns>
        public async Task<StoryboardFilterModel> GetStoryboardFilter()
        {
            HttpResponseMessage response = await httpClient.GetAsync($"api/Storyboard/GetStoryboardFilter");

            // Callers must handle a null result for a user with no saved filter, separately from
            // the exception thrown on non-200 responses.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The body is read as a string first; an empty 200 body would make
                // ReadFromJsonAsync throw, so it is treated as "no saved filter" and null is
                // returned instead.
                if (await response.Content.ReadAsStringAsync() == "")
                    return null; //new user has no filter, just return as this isn't an error
                
                // The content is read a second time here, which works because the earlier string
                // read buffers the body.
                return await response.Content.ReadFromJsonAsync<StoryboardFilterModel>();
            }
            throw new System.Exception(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Gets the TaskCount for each status. Used in the storyboard header
        /// </summary>
        /// <param name="sprintId"></param>
        /// <returns>List<StoryCountModel></returns>
        public async Task<ApiResponse<List<StoryCountModel>>> GetStoryStatusCount(string sprintId)
        {
            // The sprint id is posted as a bare JSON string body, for example "abc" including the
            // quotes, not as a query parameter, so the server action must bind it from the body.
            var response = await httpClient.PostAsJsonAsync($"api/Storyboard/GetStoryStatusCount", sprintId);

            return await response.ToApiResponse<List<StoryCountModel>>();
        }
    }
}
