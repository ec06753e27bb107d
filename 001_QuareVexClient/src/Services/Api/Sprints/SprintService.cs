/*
 * Client wrapper for the sprint API: dropdown selectors over open, ranged, all or filtered
 * sprints, the current, previous and latest sprint, grid queries, sprint create, update and
 * delete, and sprint financial records. Getters deserialize JSON on 200 OK and otherwise throw
 * with the body text or a fixed message; the three single-sprint getters also map 204 No Content
 * to null. Create, Update and Delete return the result of ToApiResponse, while CreateNextSprint
 * and the financial commands return the raw HttpResponseMessage. GetById instead relies on
 * GetFromJsonAsync, which throws on a non-success status.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;

namespace QuareVex.Client.Services.Api.Sprints;

public class SprintService
{
    private readonly HttpClient _apiClient;

    #region public methods

    /// <summary>
    /// Only the HttpClient is stored; requests use relative api/Sprint paths, so the client needs a
    /// base address.
    /// </summary>
    public SprintService(HttpClient client, ILogger<SprintService> logger, StateContainer stateContainer)
    {
        _apiClient = client;
    }

    public async Task<List<DropdownItem>> GetOpenSprintSelectors(string? includeSprintId = null, int numberOfPastSprints = 0)
    {
        // A null includeSprintId interpolates as empty text, so the defaults send
        // includeSprintId=&numberOfPastSprints=0.
        var response = await _apiClient.GetAsync($"api/Sprint/GetOpenSprintSelectors?includeSprintId={includeSprintId}&numberOfPastSprints={numberOfPastSprints}");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<List<DropdownItem>> GetRangedSprintSelectors(int numberOfPastSprints = 0, int numberOfFutureSprints = 0)
    {
        // With both counts left at their defaults the query reads
        // numberOfPastSprints=0&numberOfFutureSprints=0.
        var response = await _apiClient.GetAsync($"api/Sprint/GetRangedSprintSelectors?numberOfPastSprints={numberOfPastSprints}&numberOfFutureSprints={numberOfFutureSprints}");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<List<DropdownItem>> GetAvailableSprintReviewSprintsSelectors(string projectId)
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetAvailableSprintReviewSprintsSelectors?projectId={projectId}");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<List<DropdownItem>> GetSprintsWithSprintReviewsSelectors(string clientId)
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetSprintsWithSprintReviewsSelectors?clientId={clientId}");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<List<DropdownItem>> GetAllSprintSelectors()
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetAllSprintSelectors");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<List<SprintEnhancedDropdownModel>> GetAllEnhancedSprintSelectors()
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetAllEnhancedSprintSelectors");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<SprintEnhancedDropdownModel>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<List<SprintEnhancedDropdownModel>> GetOpenEnhancedSprintSelectors()
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetOpenEnhancedSprintSelectors");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<SprintEnhancedDropdownModel>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<Sprint?> GetCurrentSprint()
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetCurrentSprint");

        // 200 OK carries a sprint; 204 No Content means there is none and yields null instead of
        // an exception, and any other status throws with the body text.
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<Sprint>();
        
        if (response.StatusCode == HttpStatusCode.NoContent) 
            return null;
        
        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    /// <summary>
    /// Follows the same OK, No Content or throw handling as GetCurrentSprint; GetLatestSprint below
    /// does too.
    /// </summary>
    public async Task<Sprint?> GetPreviousSprint()
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetPreviousSprint");
        
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<Sprint>();

        if (response.StatusCode == HttpStatusCode.NoContent)
            return null;
        
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<Sprint?> GetLatestSprint()
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetLatestSprint");
        
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<Sprint>();

        if (response.StatusCode == HttpStatusCode.NoContent)
            return null;
        
        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    /// <summary>
    /// Posts the grid filter as the JSON body and expects a Telerik data envelope back; any status
    /// other than 200 throws with the body text.
    /// </summary>
    public async Task<TelerikDataEnvelope <SprintGridViewModel>> GetSprintGridModels(SprintGridFilterModel filterModel)
    {
        var response = await _apiClient.PostAsJsonAsync("api/Sprint/GetSprintGridModels", filterModel);

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SprintGridViewModel>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<HttpResponseMessage> CreateNextSprint()
    {
        // Creating the next sprint is a GET with no body; the raw response is returned for the
        // caller to check.
        return await _apiClient.GetAsync($"api/Sprint/CreateNextSprint");        
    }

    public async Task<ApiResponse<Sprint>> Create(SprintEditModel projectModel)
    {
        // The Id is always overwritten with a fresh GUID string before posting, so an Id already
        // set on the model is replaced and the caller's model object is changed as well.
        projectModel.Id = Guid.NewGuid().ToString();        
        var response = await _apiClient.PostAsJsonAsync("api/Sprint/Create", projectModel);
        return await response.ToApiResponse<Sprint>();
    }

    public async Task<ApiResponse<Sprint>> Update(SprintEditModel projectModel)
    {
        // Update keeps whatever Id the model already carries, which is what separates it from
        // Create here.
        var response = await _apiClient.PostAsJsonAsync("api/Sprint/Update", projectModel);
        return await response.ToApiResponse<Sprint>();
    }

    public async Task<SprintEditModel> GetById(string id)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status, so unlike the
        // other getters the error reflects the status, not the response body.
        return await _apiClient.GetFromJsonAsync<SprintEditModel>("api/Sprint/GetById?id=" + id)!;
    }

    public async Task<ApiResponse<string>> Delete(string id)
    {
        // Sends an HTTP DELETE; the response goes straight to ToApiResponse without a status check
        // here.
        var response = await _apiClient.DeleteAsync("api/Sprint/Delete?id=" + id);
        return await response.ToApiResponse<string>();
    }
    
    /// <summary>
    /// Financial create and update both return the raw response, so the caller inspects the status.
    /// </summary>
    public async Task<HttpResponseMessage> CreateSprintFinancial(SprintFinancialEditModel model)
    {
        return await _apiClient.PostAsJsonAsync("api/Sprint/CreateSprintFinancial", model);
    }

    public async Task<HttpResponseMessage> UpdateSprintFinancial(SprintFinancialEditModel model)
    {
        return await _apiClient.PostAsJsonAsync("api/Sprint/UpdateSprintFinancial", model);
    }

    public async Task<List<SprintFinancialViewModel>> GetSprintFinancials(SprintFinancialFilterModel filter)
    {
        var response = await _apiClient.PostAsJsonAsync("api/Sprint/GetSprintFinancials", filter);

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<SprintFinancialViewModel>>();

        // From here on the error messages are fixed strings, so the server's status and body are
        // not carried into the exception.
        throw new Exception("Error getting sprint financials");
    }

    public async Task<SprintFinancialEditModel> GetSprintFinancialEditModelById(string id)
    {
        var response = await _apiClient.GetAsync($"api/Sprint/GetSprintFinancialEditModelById?id={id}");

        // Only 200 OK returns the model; a JSON null body would deserialize to null despite the
        // non-nullable return type.
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<SprintFinancialEditModel>();
        
        throw new Exception("Error getting sprint financial edit model");
    }

    public async Task<HttpResponseMessage> DeleteSprintFinancial(string id)
    {
        // Deleting a financial record is a GET with the id in the query; the raw response is
        // returned unchecked.
        return await _apiClient.GetAsync($"api/Sprint/DeleteSprintFinancial?id={id}");
    }
    
    public async Task<List<DropdownItem>> GetFinancialStatusSelectors()
    {
        var response = await _apiClient.GetAsync("api/Sprint/GetFinancialStatusSelectors");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
        
        throw new Exception("Error getting financial status selectors");
    }
    
    public async Task<List<DropdownItem>> GetSprintsWithFinancialSelector()
    {
        var response = await _apiClient.GetAsync("api/Sprint/GetSprintsWithFinancialSelector");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        throw new Exception("Error getting sprints with financials selectors");
    }

    #endregion
}
