/*
 * Calls the developer-initialization endpoints: one posts an initialization model and turns the
 * reply into an ApiResponse of Environment, the other fetches region options for a selector.
 */
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.Generic;
using System.Net.Http.Json;

namespace QuareVex.Client.Services.Api.DeveloperInitialization
{
    using Environment = QuareVex.Shared.Entities.Environment;

    public class DeveloperIntializationService
    {
        private readonly HttpClient _httpClient;

        public DeveloperIntializationService(HttpClient client, ILogger<DeveloperIntializationService> logger)
        {
            _httpClient = client;
        }

        public async Task<ApiResponse<Environment>> Initialize(ApplicationDeveloperInitializationModel model)
        {
            // The inner await sends the POST and the outer await waits for ToApiResponse.
            // PostAsJsonAsync does not throw on an error status, so those replies also reach
            // ToApiResponse.
            return await (await _httpClient.PostAsJsonAsync("api/DeveloperInitialization/Initialize", model))
                .ToApiResponse<Environment>();
        }

        public async Task<IEnumerable<DropdownItem>> GetRegionsSelector()
        {
            return await this._httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/DeveloperInitialization/GetRegionsSelector");
        }
    }
}
