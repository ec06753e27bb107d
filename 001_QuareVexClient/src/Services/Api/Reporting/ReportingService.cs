/*
 * Fetches the daily completed-story report from the API through the injected HttpClient, returning
 * the list when the server answers 200 OK and throwing with the status code otherwise.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Models.Reporting;

namespace QuareVex.Client.Services.Api.Reporting;

public class ReportingService
{
    private readonly HttpClient _apiClient;

    public ReportingService(HttpClient client, ILogger<UserService> logger)
    {
        _apiClient = client;
    }

    public async Task<List<DailyStoryCompletionReportModel>> GetDailyCompletedStories(DateTime reportDate)
    {
        // The DateTime is turned into text by its default ToString, so the format of reportDate in
        // the query follows the current culture.
        var response = await _apiClient.GetAsync($"api/Reporting/GetDailyCompletedStories?reportDate={reportDate}");

        if (response.StatusCode == HttpStatusCode.OK) 
            return await response.Content.ReadFromJsonAsync<List<DailyStoryCompletionReportModel>>();

        throw new Exception($"The service returned with status {response.StatusCode}");

    }

}
