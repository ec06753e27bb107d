/*
 * Wraps the server's project API for the client: every method sends one HTTP request through the
 * shared HttpClient to a route under api/Project and turns the reply into a result. Results come
 * back in four shapes: an ApiResponse built by the ToApiResponse extension, the raw
 * HttpResponseMessage for the caller to inspect, a deserialized model that is returned only on
 * status 200 and otherwise raises an Exception, or a saved filter that is null when the 200 body
 * is empty. The methods share no state apart from the client, and none of them depends on another
 * having been called first. Identifiers travel in the query string for most reads and in the JSON
 * body for file, comment, note, post and reply calls.
 */
using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Reporting;
using QuareVex.Shared.Models.Slack;

namespace QuareVex.Client.Services.Api.Projects;

/// <summary>
/// The class keeps no per-call state, so one instance can serve several pages at once. HttpClient
/// send calls may run concurrently on the same client.
/// </summary>
public class ProjectService
{
    /// <summary>
    /// Every request goes out through this client, so its BaseAddress and default headers apply to
    /// all calls. The paths used here are relative, such as "api/Project/Create", and resolve
    /// against that BaseAddress. If no BaseAddress is set, the relative URI makes each send throw
    /// InvalidOperationException.
    /// </summary>
    private HttpClient dtc;

    /// <summary>
    /// The injected client is the only dependency stored. Where it points, and with what default
    /// headers, is decided by whoever configured it.
    /// </summary>
    public ProjectService(HttpClient client, ILogger<ProjectService> logger)
    {
        dtc = client;
    }

    #region Project

    /// <summary>
    /// Creates a project from the edit model and returns the outcome as an ApiResponse wrapping the
    /// created Project.
    /// </summary>
    public async Task<ApiResponse<Project>> Create(ProjectEditModel projectModel)
    {
        // We need to set the Id attribute here for the Project so we can use it later
        projectModel.Id = Guid.NewGuid().ToString();
        // The model is serialized after its Id has been replaced, so the new GUID string (36
        // characters, hyphenated 8-4-4-4-12 form) travels in the body. The Id stays on the
        // caller's object even if the server rejects the request, and calling Create again with
        // the same model assigns a fresh GUID. PostAsJsonAsync does not throw on an error status;
        // the status is left for ToApiResponse.
        var response = await dtc.PostAsJsonAsync("api/Project/Create", projectModel);
        
        return await response.ToApiResponse<Project>();
    }

    /// <summary>
    /// Unlike Create, Update leaves Id exactly as the caller set it. A model loaded through
    /// GetProjectEditModelById therefore goes back with the id it arrived with.
    /// </summary>
    public async Task<ApiResponse<Project>> Update(ProjectEditModel projectModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/Update", projectModel);
        return await response.ToApiResponse<Project>();
    }

    /// <summary>
    /// Sends the grid filter as the POST body and returns the page of grid rows as a
    /// TelerikDataEnvelope.
    /// </summary>
    public async Task<TelerikDataEnvelope<ProjectGridViewModel>> GetProjectGridModels(ProjectGridFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectGridModels", filterModel);

        // Only 200 counts as success here. A 204 NoContent, for example, throws with the message
        // "The service returned with status NoContent". A 200 whose body is the JSON literal null
        // yields a null envelope instead of an exception.
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ProjectGridViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Stores the project grid filter that GetProjectFilter later reads back. The outcome comes
    /// back through ToApiResponse.
    /// </summary>
    public async Task<ApiResponse<string>> SaveProjectFilter(ProjectGridFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/SaveProjectFilter", filterModel);
        return await response.ToApiResponse<string>();
    }

    /// <summary>
    /// Returns the saved grid filter in one of three ways: null for a 200 with an empty body, the
    /// deserialized filter for a 200 with content, and an Exception for any other status.
    /// </summary>
    public async Task<ProjectGridFilterModel> GetProjectFilter()
    {
        var response = await dtc.GetAsync("api/Project/GetProjectFilter");
        // Any status other than 200, including other 2xx codes, goes to the throwing branch.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // The body is read as a string first because ReadFromJsonAsync throws JsonException on
            // empty input. GetAsync buffers the whole response by default, so the later
            // ReadFromJsonAsync still sees the same bytes. Only a length of zero is caught: a body
            // of "  " passes on and throws, while a body of null deserializes to null.
            if ((await response.Content.ReadAsStringAsync()).Length == 0)
            {
                return null;
            }
            else
            {
                // Deserializes the filter from the buffered body.
                return await response.Content.ReadFromJsonAsync<ProjectGridFilterModel>();
            }
            
        }
        else
        {
            // The exception message is the response body itself rather than the status, so an
            // error reply with an empty body produces an exception with an empty message.
            throw new Exception(await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// The id is interpolated directly into the query. A null id becomes an empty value, giving
    /// "...?id=". Only status 200 returns a model; anything else throws.
    /// </summary>
    public async Task<ProjectEditModel> GetProjectEditModelById(string id)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectEditModelById?id={id}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// GetFromJsonAsync checks the status itself and throws HttpRequestException on a non-success
    /// reply. That is a different exception type from the Exception thrown by the status checks
    /// elsewhere in this class.
    /// </summary>
    public async Task<Project> GetProjectById(string id)
    {
        return await dtc.GetFromJsonAsync<Project>($"api/Project/GetProjectById?id={id}");
    }

    /// <summary>
    /// The ?? only covers a 200 whose JSON body is null, turning it into an empty list. An error
    /// status still throws HttpRequestException from GetFromJsonAsync before the fallback is
    /// reached.
    /// </summary>
    public async Task<List<ProjectEnhancedDropdownViewModel>> GetEnhancedDropdownViewModels()
    {
        return (await dtc.GetFromJsonAsync<List<ProjectEnhancedDropdownViewModel>>($"api/Project/GetEnhancedDropdownViewModels")) 
                ?? new List<ProjectEnhancedDropdownViewModel>();
    }

    /// <summary>
    /// Has no null fallback, unlike GetEnhancedDropdownViewModels: a body of null is returned as
    /// null. A non-success status throws HttpRequestException.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetSelector()
    {
        return await dtc.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Project/GetSelector");
    }

    /// <summary>
    /// A null clientId yields "?clientId=" with an empty value. Error statuses throw
    /// HttpRequestException.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetSelectorByClientId(string clientId)
    {
        return await dtc.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Project/GetSelectorByClientId?clientId={clientId}");
    }

    /// <summary>
    /// Sends the ids as a JSON array body, for example ["c1","c2"]; a null list is sent as the
    /// literal null.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetSelectorByClientIds(List<string> clientIds)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetSelectorByClientIds", clientIds);
        // No status check is made: the body is deserialized whatever the status. An error reply
        // surfaces either as a JsonException or as whatever that JSON contains.
        return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
    }

    /// <summary>
    /// Takes no arguments and sends no client id. A non-success status throws HttpRequestException
    /// from GetFromJsonAsync.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetClientProjectsSelector()
    {
        return await dtc.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Project/GetClientProjectsSelector");
    }

    /// <summary>
    /// Same pattern as GetSelector, against the type selector route.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetTypeSelector()
    {
        return await dtc.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Project/GetTypeSelector");
    }

    /// <summary>
    /// Returns the details model only on status 200; any other status throws with the status name
    /// in the message.
    /// </summary>
    public async Task<ProjectDetailsModel> GetProjectDetailsModel(string projectId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectDetailsModel?projectId={projectId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectDetailsModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches the channel list and reshapes it into dropdown items, so callers can bind it like
    /// the other selectors.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetSlackChannelSelectors()
    {
        var response = await dtc.GetAsync($"api/Project/GetSlackChannelSelectors");

        switch (response.StatusCode)
        {
            case HttpStatusCode.OK:
                // If the body is the JSON literal null, channels is null and the Select below
                // throws ArgumentNullException at once.
                var channels = await response.Content.ReadFromJsonAsync<List<SlackChannelModel>>();
                // Select is deferred: the mapping runs when the caller enumerates the result, and
                // each enumeration builds new DropdownItem objects. Name and Value are copied one
                // to one from each channel.
                return channels.Select(x => new DropdownItem
                {
                    Name = x.Name, 
                    Value = x.Value
                });
            // Every status except 200, including 201 or 204, ends here.
            default:
                throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    /// <summary>
    /// Saves the planner filter; the filter model itself carries the data for the request, since
    /// only filterModel is sent.
    /// </summary>
    public async Task<ApiResponse<string>> SaveProjectPlannerFilter(ProjectPlannerFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/SaveProjectPlannerFilter", filterModel);
        return await response.ToApiResponse<string>();
    }

    /// <summary>
    /// Per-project counterpart of GetProjectFilter, with the same three outcomes: null for an empty
    /// 200 body, the filter for a 200 with content, and an Exception carrying the body text for any
    /// other status.
    /// </summary>
    public async Task<ProjectPlannerFilterModel> GetProjectPlannerFilter(string projectId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectPlannerFilter?projectId={projectId}");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Reads the body as a string to detect emptiness before deserializing. This works
            // because the content is buffered, so it can be read twice.
            if ((await response.Content.ReadAsStringAsync()).Length == 0)
            {
                return null;
            }
            else
            {
                return await response.Content.ReadFromJsonAsync<ProjectPlannerFilterModel>();
            }
            
        }
        else
        {
            throw new Exception(await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// Issues an HTTP DELETE with the id in the query and no body. The outcome comes back through
    /// ToApiResponse.
    /// </summary>
    public async Task<ApiResponse<string>> Delete(string id)
    {
        var response = await dtc.DeleteAsync($"api/Project/Delete?id={id}");
        return await response.ToApiResponse<string>();
    }

    #endregion Project

    #region ProjectComment

    /// <summary>
    /// Returns the raw response without checking its status, so the caller decides what success
    /// means and takes ownership of the message.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectComment(ProjectCommentEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectComment", model);
        return response;
    }

    /// <summary>
    /// Raw response again; a failing status does not throw here.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectComment(ProjectCommentEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectComment", model);
        return response;
    }

    /// <summary>
    /// Only status 200 yields the edit model; any other status throws with the status name.
    /// </summary>
    public async Task<ProjectCommentEditModel> GetProjectCommentEditModelById(string commentId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectCommentEditModelById?commentId={commentId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectCommentEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches the comments for a project by its id in the query. Only status 200 returns the list.
    /// </summary>
    public async Task<List<ProjectCommentViewModel>> GetProjectComments(string projectId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectComments?projectId={projectId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectCommentViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Replies are fetched by the parent comment id, not by project.
    /// </summary>
    public async Task<List<ProjectCommentViewModel>> GetProjectCommentReplies(string commentId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectCommentReplies?commentId={commentId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectCommentViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// The id is posted as a JSON string, so abc travels as a quoted "abc" body rather than as a
    /// query value.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectComment(string commentId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectComment", commentId);
        return response;
    }

    #endregion ProjectComment

    #region ProjectFile

    /// <summary>
    /// Serializes the whole ProjectFile entity as the body and hands back the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectFile(ProjectFile file)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectFile", file);
        return response;
    }

    /// <summary>
    /// A read that uses POST: projectId goes in the body as a JSON string. Only status 200 returns
    /// the list.
    /// </summary>
    public async Task<List<ProjectFile>> GetProjectFiles(string projectId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectFiles", projectId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectFile>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Same request shape as GetProjectFiles, against the route that returns view models instead of
    /// entities.
    /// </summary>
    public async Task<List<ProjectFileViewModel>> GetProjectFileViewModels(string projectId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectFileViewModels", projectId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectFileViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Looks up a single file by an id sent as a JSON string body.
    /// </summary>
    public async Task<ProjectFile> GetProjectFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectFile", fileId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectFile>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Deletion by a JSON string body; the status is left to the caller.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectFile", fileId);
        return response;
    }

    #endregion ProjectFile

    #region ProjectEpic

    /// <summary>
    /// Creates an epic and returns the outcome as an ApiResponse wrapping ProjectEpic. Unlike
    /// Create, no Id is assigned on the client before sending.
    /// </summary>
    public async Task<ApiResponse<ProjectEpic>> CreateProjectEpic(ProjectEpicEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectEpic", model);

        return await response.ToApiResponse<ProjectEpic>();
    }

    /// <summary>
    /// Same wrapper as CreateProjectEpic; the model is sent unchanged.
    /// </summary>
    public async Task<ApiResponse<ProjectEpic>> UpdateProjectEpic(ProjectEpicEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectEpic", model);
        return await response.ToApiResponse<ProjectEpic>();
    }

    /// <summary>
    /// Fetches the epics for a project by its id in the query. Only status 200 returns the list.
    /// </summary>
    public async Task<List<ProjectEpicViewModel>> GetProjectEpics(string projectId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectEpics?projectId={projectId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectEpicViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Looks up an epic's edit model by epicId in the query.
    /// </summary>
    public async Task<ProjectEpicEditModel> GetEpicEditModelById(string epicId)
    {
        var response = await dtc.GetAsync($"api/Project/GetEpicEditModelById?epicId={epicId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectEpicEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// includeEpicId is optional. With the default of null the query ends in "&amp;includeEpicId="
    /// with an empty value, and both parameters are always present in the URL.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>> GetProjectEpicSelectors(string projectId, string includeEpicId = null)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectEpicSelectors?projectId={projectId}&includeEpicId={includeEpicId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// DELETE with the id in the query, like Delete for projects.
    /// </summary>
    public async Task<ApiResponse<string>> DeleteProjectEpic(string id)
    {
        var response = await dtc.DeleteAsync($"api/Project/DeleteProjectEpic?id={id}");

        // Build an APIResponse based on the SC APIResponse
        var result = await response.ToApiResponse<string>();

        // The awaited ApiResponse is returned as is, with no extra handling.
        return result;
    }

    /// <summary>
    /// Takes no parameters. Only status 200 returns the status options.
    /// </summary>
    public async Task<List<DropdownItem>> GetProjectEpicStatusSelectors()
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectEpicStatusSelectors");

        return response.StatusCode == HttpStatusCode.OK
                ? await response.Content.ReadFromJsonAsync<List<DropdownItem>>()
                : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    #endregion ProjectEpic

    #region ProjectStory

    /// <summary>
    /// Sends the story model and returns the raw response unchecked.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectEpicStory(ProjectStoryEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectEpicStory", model);

        return response;
    }

    /// <summary>
    /// Raw response; success checking is left to the caller.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectStory(ProjectStoryEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectStory", model);

        return response;
    }

    /// <summary>
    /// Separate route and model for changing which epic a story belongs to, apart from the full
    /// story update.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectStoryEpic(ProjectStoryEpicEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectStoryEpic", model);

        return response;
    }

    /// <summary>
    /// Status-only update with its own model, so callers need not send the whole story.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectStoryStatus(ProjectStoryStatusEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectStoryStatus", model);

        return response;
    }

    /// <summary>
    /// Returns full edit models rather than view models for every story under the epic.
    /// </summary>
    public async Task<List<ProjectStoryEditModel>> GetProjectEpicStories(string epicId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectEpicStories?epicId={epicId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectStoryEditModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Story selectors for one epic. Only status 200 returns them.
    /// </summary>
    public async Task<List<DropdownItem>> GetProjectEpicStorySelectors(string epicId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectEpicStorySelectors?epicId={epicId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<DropdownItem>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Parameterless list of story statuses. Any other status throws.
    /// </summary>
    public async Task<List<DropdownItem>> GetProjectStoryStatusSelectors()
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectStoryStatusSelectors");

        return response.StatusCode == HttpStatusCode.OK
                ? await response.Content.ReadFromJsonAsync<List<DropdownItem>>()
                : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches one story's edit model by storyId. Only status 200 returns it.
    /// </summary>
    public async Task<ProjectStoryEditModel> GetStoryEditModelById(string storyId)
    {
        var response = await dtc.GetAsync($"api/Project/GetStoryEditModelById?storyId={storyId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectStoryEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// The change travels in a GET query. storyId s1 with priority 3 produces
    /// "...?storyId=s1&amp;priority=3". The raw response is returned.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateStoryGeneralPriority(string storyId, int priority)
    {
        var response = await dtc.GetAsync($"api/Project/UpdateStoryGeneralPriority?storyId={storyId}&priority={priority}");

        return response;
    }

    /// <summary>
    /// The bool is formatted by string interpolation, so the query carries "True" or "False" with a
    /// capital first letter.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateStoryIsStarred(string storyId, bool isStarred)
    {
        var response = await dtc.GetAsync($"api/Project/UpdateStoryIsStarred?storyId={storyId}&isStarred={isStarred}");

        return response;
    }

    /// <summary>
    /// A null userId is sent as an empty "userId=" value.
    /// </summary>
    public async Task<HttpResponseMessage> AssignStoryToUser(string storyId, string userId)
    {
        var response = await dtc.GetAsync($"api/Project/AssignStoryToUser?storyId={storyId}&userId={userId}");

        return response;
    }

    /// <summary>
    /// Same shape as AssignStoryToUser, with sprintId; a null sprintId is sent as an empty value.
    /// </summary>
    public async Task<HttpResponseMessage> AssignStoryToSprint(string storyId, string sprintId)
    {
        var response = await dtc.GetAsync($"api/Project/AssignStoryToSprint?storyId={storyId}&sprintId={sprintId}");

        return response;
    }

    /// <summary>
    /// Deletion goes through a GET with storyId in the query. The raw response is returned without
    /// a status check.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteStory(string storyId)
    {
        var response = await dtc.GetAsync($"api/Project/DeleteStory?storyId={storyId}");

        return response;
    }

    #endregion ProjectStory
    #region ProjectStoryFile

    /// <summary>
    /// Posts the whole ProjectStoryFile entity and returns the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectStoryFile(ProjectStoryFile file)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectStoryFile", file);
        return response;
    }

    /// <summary>
    /// storyId is sent as a JSON string body. Only status 200 returns the list.
    /// </summary>
    public async Task<List<ProjectStoryFile>> GetProjectStoryFiles(string storyId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectStoryFiles", storyId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectStoryFile>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Posts to the GetProjectStoryFileViewModels route; there is no separate customer route in
    /// this class.
    /// </summary>
    public async Task<List<ProjectStoryFileViewModel>> GetCustomerProjectStoryFileViewModels(string storyId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectStoryFileViewModels", storyId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectStoryFileViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns a view model, while the project, post and reply file getters return entities.
    /// </summary>
    public async Task<ProjectStoryFileViewModel> GetProjectStoryFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectStoryFile", fileId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectStoryFileViewModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Deletion by a JSON string body; the raw response is returned.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectStoryFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectStoryFile", fileId);
        return response;
    }

    #endregion ProjectStoryFile

    #region ProjectStoryPriority

    /// <summary>
    /// Parameterless read of all story priorities, accepted only on status 200.
    /// </summary>
    public async Task<List<ProjectStoryPriority>> GetStoryPriorities()
    {
        var response = await dtc.GetAsync("api/Project/GetStoryPriorities");

        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectStoryPriority>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    #endregion ProjectStoryPriority

    #region ProjectStoryComment

    /// <summary>
    /// Posts the comment model and returns the raw response unchecked.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectStoryComment(ProjectStoryCommentEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectStoryComment", model);
        return response;
    }

    /// <summary>
    /// Same shape as CreateProjectStoryComment, against the update route.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectStoryComment(ProjectStoryCommentEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectStoryComment", model);
        return response;
    }

    /// <summary>
    /// Fetches one story comment by commentId. Only status 200 returns the model.
    /// </summary>
    public async Task<ProjectStoryCommentEditModel> GetProjectStoryCommentById(string commentId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectStoryCommentById?commentId={commentId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectStoryCommentEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Top-level comments for a story, looked up by storyId.
    /// </summary>
    public async Task<List<ProjectStoryCommentViewModel>> GetProjectStoryComments(string storyId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectStoryComments?storyId={storyId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectStoryCommentViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Replies for one story comment, keyed by the parent commentId.
    /// </summary>
    public async Task<List<ProjectStoryCommentViewModel>> GetProjectStoryCommentReplies(string commentId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectStoryCommentReplies?commentId={commentId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectStoryCommentViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// commentId is posted as a JSON string body.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectStoryComment(string commentId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectStoryComment", commentId);
        return response;
    }

    #endregion ProjectStoryComment
    #region ProjectPowerTable

    /// <summary>
    /// Unlike the project and note grids, this returns a plain list rather than a
    /// TelerikDataEnvelope.
    /// </summary>
    public async Task<List<ProjectPowerTableGridViewModel>> GetProjectPowerTableGridModels(ProjectPowerTableFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPowerTableGridModels", filterModel);

        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPowerTableGridViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Updates one row of the power table; the raw response is returned.
    /// </summary>
    public async Task<HttpResponseMessage> UpdatePowerTableStory(ProjectPowerTableGridEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdatePowerTableStory", model);

        return response;
    }

    /// <summary>
    /// Creates a story from a power table row model and returns the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreatePowerTableStory(ProjectPowerTableGridEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreatePowerTableStory", model);

        return response;
    }

    /// <summary>
    /// Applies one edit model to several stories in a single request.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateMultipleStories(ProjectPowerTableMultiEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateMultipleStories", model);

        return response;
    }

    /// <summary>
    /// Saves the power table filter for ToApiResponse to interpret.
    /// </summary>
    public async Task<ApiResponse<string>> SaveProjectPowerTableFilter(ProjectPowerTableFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/SaveProjectPowerTableFilter", filterModel);
        return await response.ToApiResponse<string>();
    }

    /// <summary>
    /// Same three outcomes as GetProjectFilter: null for an empty 200 body, the filter for a 200
    /// with content, and an Exception carrying the body text otherwise.
    /// </summary>
    public async Task<ProjectPowerTableFilterModel> GetProjectPowerTableFilter(string projectId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectPowerTableFilter?projectId={projectId}");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // An empty 200 body means no filter is returned. The buffered content lets the string
            // read come before deserialization.
            if ((await response.Content.ReadAsStringAsync()).Length == 0)
            {
                return null;
            }
            else
            {
                return await response.Content.ReadFromJsonAsync<ProjectPowerTableFilterModel>();
            }
            
        }
        else
        {
            throw new Exception(await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// Mixes two channels: projectId p1 with ids s1 and s2 posts to
    /// "...CreateSowFromProject?projectId=p1" with the body ["s1","s2"]. An empty selection is sent
    /// as [].
    /// </summary>
    public async Task<HttpResponseMessage> CreateSowFromProject(List<string> selectedStoryIds, string projectId)
    {
        var response = await dtc.PostAsJsonAsync($"api/Project/CreateSowFromProject?projectId={projectId}", selectedStoryIds);
        return response;
    }
    #endregion ProjectPowerTable

    #region ProjectNote

    /// <summary>
    /// Posts the note model and returns the raw response unchecked.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectNote(ProjectNoteEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectNote", model);
        return response;
    }

    /// <summary>
    /// Same shape as CreateProjectNote, against the update route.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectNote(ProjectNoteEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectNote", model);
        return response;
    }

    /// <summary>
    /// noteId is sent as a JSON string body.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectNote(string noteId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectNote", noteId);
        return response;
    }

    /// <summary>
    /// Fetches a note's edit model by noteId in the query. Only status 200 returns it.
    /// </summary>
    public async Task<ProjectNoteEditModel> GetProjectNoteEditModelById(string noteId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectNoteEditModelById?noteId={noteId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectNoteEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns a TelerikDataEnvelope page like GetProjectGridModels, with only status 200 accepted.
    /// </summary>
    public async Task<TelerikDataEnvelope<ProjectNoteGridViewModel>> GetProjectNoteGridModels(ProjectNoteGridFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectNoteGridModels", filterModel);

        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ProjectNoteGridViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }
    #endregion ProjectNote

    #region ProjectPost

    /// <summary>
    /// Posts the post model; the raw response carries the outcome.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPost(ProjectPostEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectPost", model);
        return response;
    }

    /// <summary>
    /// Same shape as CreateProjectPost, against the update route.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectPost(ProjectPostEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectPost", model);
        return response;
    }

    /// <summary>
    /// postId is sent as a JSON string body.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPost(string postId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectPost", postId);
        return response;
    }

    /// <summary>
    /// Although named Get, this POSTs the filter and returns a grid envelope.
    /// </summary>
    public async Task<TelerikDataEnvelope<ProjectPostGridViewModel>> GetProjectPosts(ProjectPostGridFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPosts", filterModel);

        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ProjectPostGridViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches a post's edit model by postId in the query. Only status 200 returns it.
    /// </summary>
    public async Task<ProjectPostEditModel> GetProjectPostEditModelById(string postId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectPostEditModelById?postId={postId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectPostEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// The body must be a bare JSON number: "7" returns 7. An empty or non-numeric 200 body throws
    /// JsonException, since an int cannot be null.
    /// </summary>
    public async Task<int> GetUnviewedProjectPostCount()
    {
        var response = await dtc.GetAsync("api/Project/GetUnviewedProjectPostCount");

        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<int>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }
    #endregion ProjectPost

    #region ProjectPostFile

    /// <summary>
    /// Posts the whole ProjectPostFile entity and returns the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPostFile(ProjectPostFile file)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectPostFile", file);
        return response;
    }

    /// <summary>
    /// postId is sent as a JSON string body. Only status 200 returns the list of file entities.
    /// </summary>
    public async Task<List<ProjectPostFile>> GetProjectPostFiles(string postId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPostFiles", postId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPostFile>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// View model variant of GetProjectPostFiles, with the same request shape.
    /// </summary>
    public async Task<List<ProjectPostFileViewModel>> GetProjectPostFileViewModels(string postId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPostFileViewModels", postId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPostFileViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Looks up a single post file by a JSON string id.
    /// </summary>
    public async Task<ProjectPostFile> GetProjectPostFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPostFile", fileId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectPostFile>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Deletion by a JSON string body; the raw response is returned.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPostFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectPostFile", fileId);
        return response;
    }

    #endregion ProjectPostFile

    #region ProjectPostReply

    /// <summary>
    /// Posts the reply model and returns the raw response unchecked.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPostReply(ProjectPostReplyEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectPostReply", model);
        return response;
    }

    /// <summary>
    /// Same shape as CreateProjectPostReply, against the update route.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProjectPostReply(ProjectPostReplyEditModel model)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/UpdateProjectPostReply", model);
        return response;
    }

    /// <summary>
    /// replyId is sent as a JSON string body.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPostReply(string replyId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectPostReply", replyId);
        return response;
    }

    /// <summary>
    /// Fetches a reply's edit model by replyId in the query. Only status 200 returns it.
    /// </summary>
    public async Task<ProjectPostReplyEditModel> GetProjectPostReplyEditModelById(string replyId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectPostReplyEditModelById?replyId={replyId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectPostReplyEditModel>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Replies are listed by the id of the post they answer, given as parentPostId.
    /// </summary>
    public async Task<List<ProjectPostReplyViewModel>> GetProjectPostReplyModels(string parentPostId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectPostReplyModels?parentPostId={parentPostId}");

        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPostReplyViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    #endregion ProjectPostReply

    #region ProjectPostReplyFile

    /// <summary>
    /// Posts the whole ProjectPostReplyFile entity and returns the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPostReplyFile(ProjectPostReplyFile file)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/CreateProjectPostReplyFile", file);
        return response;
    }

    /// <summary>
    /// replyId is sent as a JSON string body. Only status 200 returns the list.
    /// </summary>
    public async Task<List<ProjectPostReplyFile>> GetProjectPostReplyFiles(string replyId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPostReplyFiles", replyId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPostReplyFile>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// View model variant of GetProjectPostReplyFiles.
    /// </summary>
    public async Task<List<ProjectPostReplyFileViewModel>> GetProjectPostReplyFileViewModels(string replyId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPostReplyFileViewModels", replyId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPostReplyFileViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Looks up a single reply file by a JSON string id.
    /// </summary>
    public async Task<ProjectPostReplyFile> GetProjectPostReplyFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetProjectPostReplyFile", fileId);
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<ProjectPostReplyFile>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Deletion by a JSON string body; the raw response is returned.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPostReplyFile(string fileId)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/DeleteProjectPostReplyFile", fileId);
        return response;
    }

    #endregion ProjectPostReplyFile

    #region ProjectPostEvent

    /// <summary>
    /// Lists a post's events by postId in the query, accepted only on status 200.
    /// </summary>
    public async Task<List<ProjectPostEventViewModel>> GetProjectPostEvents(string postId)
    {
        var response = await dtc.GetAsync($"api/Project/GetProjectPostEvents?postId={postId}");
        return response.StatusCode == HttpStatusCode.OK
            ? await response.Content.ReadFromJsonAsync<List<ProjectPostEventViewModel>>()
            : throw new Exception($"The service returned with status {response.StatusCode}");
    }

    #endregion ProjectPostEvent

    #region Reporting

    /// <summary>
    /// The report filter goes in the POST body. Only status 200 returns the rows, as a plain list.
    /// </summary>
    public async Task<List<AllProjectsGridModel>> GetAllProjectsReportGrid(AllProjectsGridFilterModel filterModel)
    {
        var response = await dtc.PostAsJsonAsync("api/Project/GetAllProjectsReportGrid", filterModel);
        return response.StatusCode == HttpStatusCode.OK
                ? await response.Content.ReadFromJsonAsync<List<AllProjectsGridModel>>()
                : throw new Exception($"The service returned with status {response.StatusCode}");
    }


    #endregion Reporting
}
