/*
 * Wraps the sprint review API endpoints: grid queries, status selectors, add/edit and details
 * models, feedback items, PDF byte-array creation, email and delete. Query methods deserialize
 * JSON on 200 OK and otherwise throw, carrying either the status code or the response body text.
 * Command methods hand back the raw HttpResponseMessage, leaving status checks to the caller,
 * while Delete passes its response to ToApiResponse. All paths are relative, so the injected
 * HttpClient needs a base address.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.SprintReviews;

namespace QuareVex.Client.Services.Api.SprintReviews;

public class SprintReviewService
{
    private readonly HttpClient _apiClient;

    #region public methods

    /// <summary>
    /// Only the HttpClient is stored; the logger and state container are accepted but not kept.
    /// </summary>
    public SprintReviewService(HttpClient client, ILogger<SprintReviewService> logger,
        StateContainer stateContainer)
    {
        _apiClient = client;
    }

    public async Task<TelerikDataEnvelope<SprintReviewGridViewModel>> GetSprintReviewGridModels(
        SprintReviewGridFilterModel filterModel)
    {
        var response = await _apiClient.PostAsJsonAsync("api/SprintReview/GetSprintReviewGridModels", filterModel);

        // Only 200 OK counts as success, so another success code such as 204 still reaches the
        // throw.
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SprintReviewGridViewModel>>()!;

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<List<DropdownItem>> GetStatusSelectors()
    {
        var response = await _apiClient.GetAsync("api/SprintReview/GetStatusSelectors");

        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();

        // Unlike the grid query, the exception message here is the response body text rather than
        // the status code.
        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<SprintReviewAddEditModel> GetSprintReviewAddEditModelBySprintId(string sprintReviewId)
    {
        var response = await _apiClient.GetAsync("api/SprintReview/GetSprintReviewAddEditModelBySprintId?sprintReviewId=" + sprintReviewId);
        
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<SprintReviewAddEditModel>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Returns the raw response, so the caller decides how to treat a non-success status and owns
    /// disposing it.
    /// </summary>
    public async Task<HttpResponseMessage> CreateSprintReview(SprintReviewAddEditModel model)
    {
        return await _apiClient.PostAsJsonAsync("api/SprintReview/CreateSprintReview", model);
    }

    public async Task<HttpResponseMessage> UpdateSprintReview(SprintReviewAddEditModel model)
    {
        return await _apiClient.PostAsJsonAsync("api/SprintReview/UpdateSprintReview", model);
    }

    public async Task<SprintReviewDetailsModel> GetSprintReviewDetailsModel(string sprintReviewId)
    {
        var response = await _apiClient.GetAsync("api/SprintReview/GetSprintReviewDetailsModel?sprintReviewId=" + sprintReviewId);
        
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<SprintReviewDetailsModel>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Expression-bodied like UpdateFeedbackItem; both post the same edit model type to different
    /// endpoints and return the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreateFeedbackItem(SprintReviewFeedbackItemEditModel model) =>
        await _apiClient.PostAsJsonAsync("api/SprintReview/CreateFeedbackItem", model);

    public async Task<HttpResponseMessage> UpdateFeedbackItem(SprintReviewFeedbackItemEditModel model) =>
        await _apiClient.PostAsJsonAsync("api/SprintReview/UpdateFeedbackItem", model);

    public async Task<List<SprintReviewFeedbackItem>> GetSprintReviewFeedbackItems(string sprintReviewId)
    {
        var response = await _apiClient.GetAsync("api/SprintReview/GetSprintReviewFeedbackItems?sprintReviewId=" + sprintReviewId);
        
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<SprintReviewFeedbackItem>>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }

    public async Task<SprintReviewFeedbackItemEditModel> GetSprintReviewFeedbackItemEditModel(string feedbackItemId)
    {
        // The feedbackItemId argument is sent under the query name sprintReviewFeedbackItemId.
        var response = await _apiClient.GetAsync("api/SprintReview/GetSprintReviewFeedbackItemEditModel?sprintReviewFeedbackItemId=" + feedbackItemId);
        
        if (response.StatusCode == HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<SprintReviewFeedbackItemEditModel>();

        throw new Exception(await response.Content.ReadAsStringAsync());
    }
    
    public async Task<HttpResponseMessage> DeleteFeedbackItem(string itemId, bool deleteResultingStory)
    {
        // The delete is issued as a GET; the bool is formatted by bool.ToString, so true yields
        // deleteResultingStory=True.
        var response = await _apiClient.GetAsync($"api/SprintReview/DeleteFeedbackItem?itemId={itemId}&deleteResultingStory={deleteResultingStory}");
        return response;
    }

    public async Task<HttpResponseMessage> CreateSprintReviewByteArray(List<SprintReviewPdfRequestModel> models)
    {
        // Posts the whole list as one JSON array; the response is returned unread, so any bytes in
        // its content are for the caller to read.
        return await _apiClient.PostAsJsonAsync("api/SprintReview/CreateSprintReviewByteArray", models);
    }
    
    public async Task<ApiResponse<string>> Delete(string id)
    {
        // No status check happens here; the response goes straight to the ToApiResponse extension.
        var response = await _apiClient.DeleteAsync("api/SprintReview/Delete?id=" + id);
        return await response.ToApiResponse<string>();
    }

    public async Task<HttpResponseMessage> EmailSprintReview(SprintReviewEmailModel model)
    {
        return await _apiClient.PostAsJsonAsync("api/SprintReview/EmailSprintReview", model);
    }

    #endregion
}
