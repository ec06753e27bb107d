/*
 * Wraps the dashboard endpoints of the server API as typed calls over one injected HttpClient,
 * which is the only state it keeps. Chart queries put a filter option into the query string and
 * read JSON lists of name and total rows, some nested one level deep. The counter calls return the
 * raw response body as a string. Each call is independent of the others, so callers may make them
 * in any order or at the same time.
 */
using QuareVex.Shared.Models.Dashboard;
using System.Net.Http.Json;

namespace QuareVex.Client.Services.Api.Dashboard
{
    public class DashboardService
    {
        /// <summary>
        /// The paths below are relative, so the injected client needs a BaseAddress set; without
        /// one each request fails before it is sent.
        /// </summary>
        private readonly HttpClient _httpClient;

        public DashboardService(HttpClient client, ILogger<DashboardService> logger)
        {
            _httpClient = client;
        }

        public async Task<List<NameTotalDataModel>> GetUserStoryAssignments(DashboardFilterOptions filterOption)
        {
            // The filter option goes into the URL through its ToString. GetFromJsonAsync throws on
            // a non-success status, and it returns null when the body is the JSON literal null.
            return await this._httpClient.GetFromJsonAsync<List<NameTotalDataModel>>($"api/Dashboard/GetUserStoryAssignments?filterOption={filterOption}");
        }
        public async Task<List<List<NameTotalDataModel>>> GetUserStoryAssignmentsByProject(DashboardFilterOptions filterOption)
        {
            // The list of lists is returned exactly as the server nests it; this method does not
            // flatten or reorder it.
            return await this._httpClient.GetFromJsonAsync<List<List<NameTotalDataModel>>>($"api/Dashboard/GetUserStoryAssignmentsByProject?filterOption={filterOption}");
        }
        /// <summary>
        /// This call has the same nested shape as the assignments-by-project call, but
        /// NameTotalDataModelDecimal reads the totals as decimals, so fractional estimates are kept
        /// when the JSON is read.
        /// </summary>
        public async Task<List<List<NameTotalDataModelDecimal>>> GetUserStoryEstimatesByProject(DashboardFilterOptions filterOption)
        {
            return await this._httpClient.GetFromJsonAsync<List<List<NameTotalDataModelDecimal>>>($"api/Dashboard/GetUserStoryEstimatesByProject?filterOption={filterOption}");
        }

        public async Task<List<NameTotalDataModel>> GetUserStoryCompleted(DashboardFilterOptions filterOption)
        {
            return await this._httpClient.GetFromJsonAsync<List<NameTotalDataModel>>($"api/Dashboard/GetUserStoryCompleted?filterOption={filterOption}");
        }

        public async Task<List<NameTotalDataModel>> GetUserStoryCompletedOnTime(DashboardFilterOptions filterOption)
        {
            return await this._httpClient.GetFromJsonAsync<List<NameTotalDataModel>>($"api/Dashboard/GetUserStoryCompletedOnTime?filterOption={filterOption}");
        }

        /// <summary>
        /// GetStringAsync returns the body without parsing it, so callers must convert any count
        /// themselves; a non-success status throws HttpRequestException.
        /// </summary>
        public async Task<string> GetTotalOpenTickets()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalOpenTickets");
        }

        public async Task<string> GetTotalActiveReleases()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalActiveReleases");
        }

        public async Task<string> GetTotalActiveTests()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalActiveTests");
        }

        public async Task<string> GetTotalIncompleteStories()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalIncompleteStories");
        }

        public async Task<string> GetTotalUnassignedStories()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalUnassignedStories");
        }

        public async Task<string> GetTotalUnplannedStories()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalUnplannedStories");
        }

        public async Task<string> GetTotalProposals()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalProposals");
        }

        public async Task<string> GetTotalInvoices()
        {
            return await _httpClient.GetStringAsync($"api/Dashboard/GetTotalInvoices");
        }
    }
}
