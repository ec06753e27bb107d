/*
 * Wraps the customer project HTTP endpoints in typed async calls, covering projects with their
 * files and comments, epics with their stories, story files and comments, and posts with replies
 * and attachments. The only shared state is the injected HttpClient, so the calls are independent
 * and need no set order. Writes (create, update, delete) hand back the raw HttpResponseMessage for
 * the caller to inspect. Reads deserialize the JSON body only on a 200 OK and otherwise throw.
 * Identifiers travel either in a query string on GET or as a bare JSON string body on POST,
 * depending on the endpoint.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using QuareVex.Shared.Models.Customers.Projects;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Entities;
using Microsoft.Extensions.Logging;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Customer;

public class CustomerProjectService
{
    /// <summary>
    /// Every method here sends through this client using relative paths, so its BaseAddress must be
    /// set before the first request; otherwise HttpClient throws InvalidOperationException.
    /// </summary>
    private readonly HttpClient _httpClient;

    /// <summary>
    /// Stores the injected client; the service holds no other state between calls.
    /// </summary>
    public CustomerProjectService(HttpClient client, ILogger<CustomerProjectService> logger)
    {
        _httpClient = client;
    }

    /// <summary>
    /// The filter object is serialized whole into the POST body, so a property added to
    /// CustomerProjectFilterModel reaches the server without any change here.
    /// </summary>
    public async Task<List<ProjectGridViewModel>> GetCustomerProjectGridModels(CustomerProjectFilterModel filterModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetCustomerProjectGridModels", filterModel);
        // Only exactly 200 counts as success: a 201 or a 204 No Content falls through to the throw
        // below even though both are success codes.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectGridViewModel>>();
            // The null-forgiving operator only silences the compiler; if the body is the JSON
            // literal null, the caller receives null despite the non-nullable return type.
            return list!;
        }

        // Any other status ends here. The message carries the enum name, so a 404 reads "The
        // service returned with status NotFound". The same check-then-throw shape recurs in the
        // read methods below.
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Unlike the other reads, this one lets GetFromJsonAsync check the status. It accepts any 2xx
    /// code and throws HttpRequestException on other codes rather than the plain Exception used
    /// elsewhere.
    /// </summary>
    public async Task<List<DropdownItem>> GetClientProjectsDropdowns()
    {
        var response = await _httpClient.GetFromJsonAsync<List<DropdownItem>>("api/customer/Project/GetClientProjectsDropdowns");
        // A JSON null body becomes an empty list, so the value returned from this method is never
        // null.
        return response ?? new List<DropdownItem>();
    }

    /// <summary>
    /// The response comes back unchecked, with no throw on error codes; the caller reads the status
    /// and owns the response, including disposing it.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProject(CustomerProjectEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProject", model);
        return response;
    }

    /// <summary>
    /// Takes the same edit model type as CreateProject; only the endpoint path differs.
    /// </summary>
    public async Task<HttpResponseMessage> UpdateProject(CustomerProjectEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/UpdateProject", model);
        return response;
    }

    /// <summary>
    /// Returns the CustomerProjectEditModel that UpdateProject takes, and throws on anything but
    /// 200.
    /// </summary>
    public async Task<CustomerProjectEditModel> GetProjectEditModelById(string projectId)
    {
        // The id is appended as given after the query key, so an id of abc requests
        // GetProjectEditModelById?projectId=abc.
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectEditModelById?projectId=" + projectId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var customerProject = await response.Content.ReadFromJsonAsync<CustomerProjectEditModel>();
            return customerProject!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Same GET-and-check shape as the edit model read, but for the details model of the same
    /// project id.
    /// </summary>
    public async Task<CustomerProjectDetailsModel> GetProjectDetailsModel(string projectId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectDetailsModel?projectId=" + projectId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var customerProject = await response.Content.ReadFromJsonAsync<CustomerProjectDetailsModel>();
            return customerProject!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Sends the ProjectFile entity itself as the JSON body, not a separate edit model.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectFile(ProjectFile file)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProjectFile", file);
        return response;
    }

    /// <summary>
    /// A lookup by project id that uses POST rather than GET, so the id travels in the body instead
    /// of the URL.
    /// </summary>
    public async Task<List<ProjectFile>> GetProjectFiles(string projectId)
    {
        // PostAsJsonAsync serializes a bare string as a JSON string literal, so an id abc is sent
        // as the body "abc" with its quotes. The server must read it as a JSON string from the
        // body.
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetProjectFiles", projectId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectFile>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns display view models, while GetProjectFiles returns the file entities; both send the
    /// project id in the body.
    /// </summary>
    public async Task<List<CustomerProjectFileViewModel>> GetCustomerProjectFileViewModels(string projectId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetCustomerProjectFileViewModels", projectId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectFileViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches one file entity by its own id, posted as a JSON string like the list lookups above.
    /// </summary>
    public async Task<ProjectFile> GetProjectFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetProjectFile", fileId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var file = await response.Content.ReadFromJsonAsync<ProjectFile>();
            return file!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Deletes by POST with the id as a JSON string body. The raw response is returned, so a failed
    /// delete shows only in its status code.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/DeleteProjectFile", fileId);
        return response;
    }
    
    /// <summary>
    /// Comment create and update share CustomerProjectCommentEditModel and differ only in endpoint;
    /// neither checks the status.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectComment(CustomerProjectCommentEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProjectComment", model);
        return response;
    }

    public async Task<HttpResponseMessage> UpdateProjectComment(CustomerProjectCommentEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/UpdateProjectComment", model);
        return response;
    }

    /// <summary>
    /// Reads one comment by id from the query string and returns the same model type that
    /// UpdateProjectComment takes.
    /// </summary>
    public async Task<CustomerProjectCommentEditModel> GetProjectCommentById(string commentId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectCommentById?commentId=" + commentId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var customerProject = await response.Content.ReadFromJsonAsync<CustomerProjectCommentEditModel>();
            return customerProject!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Lists comment view models for a project; replies have their own read, keyed by comment id.
    /// </summary>
    public async Task<List<CustomerProjectCommentViewModel>> GetProjectComments(string projectId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectComments?projectId=" + projectId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectCommentViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Takes a comment id, not a project id, and returns the same view model type as the
    /// project-level list.
    /// </summary>
    public async Task<List<CustomerProjectCommentViewModel>> GetProjectCommentReplies(string commentId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectCommentReplies?commentId=" + commentId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectCommentViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Same POST-a-JSON-string delete as DeleteProjectFile; the result is the unchecked response.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectComment(string commentId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/DeleteProjectComment", commentId);
        return response;
    }

    /// <summary>
    /// Epic writes follow the create/update pair pattern with CustomerProjectEpicEditModel and
    /// return the raw response.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectEpic(CustomerProjectEpicEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProjectEpic", model);
        return response;
    }

    public async Task<HttpResponseMessage> UpdateProjectEpic(CustomerProjectEpicEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/UpdateProjectEpic", model);
        return response;
    }

    /// <summary>
    /// Lists epics for a project over GET; stories under an epic come from GetProjectEpicStories,
    /// one request per epic id.
    /// </summary>
    public async Task<List<CustomerProjectEpicViewModel>> GetProjectEpics(string projectId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectEpics?projectId=" + projectId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectEpicViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns the epic edit model that UpdateProjectEpic accepts, keyed by epicId in the query
    /// string.
    /// </summary>
    public async Task<CustomerProjectEpicEditModel> GetEpicEditModelById(string epicId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetEpicEditModelById?epicId=" + epicId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var editModel = await response.Content.ReadFromJsonAsync<CustomerProjectEpicEditModel>();
            return editModel!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Although named under the epic, this call passes only the edit model, so any link to the epic
    /// has to be inside CustomerProjectStoryEditModel.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectEpicStory(CustomerProjectStoryEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProjectEpicStory", model);
        return response;
    }

    public async Task<HttpResponseMessage> UpdateProjectEpicStory(CustomerProjectStoryEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/UpdateProjectEpicStory", model);
        return response;
    }

    /// <summary>
    /// Keyed by epic id in the query string; a non-200 reply throws like the other reads.
    /// </summary>
    public async Task<List<CustomerProjectStoryViewModel>> GetProjectEpicStories(string epicId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectEpicStories?epicId=" + epicId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectStoryViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns the story edit model that the story create and update calls take.
    /// </summary>
    public async Task<CustomerProjectStoryEditModel> GetStoryEditModelById(string storyId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetStoryEditModelById?storyId=" + storyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var storyEditModel = await response.Content.ReadFromJsonAsync<CustomerProjectStoryEditModel>();
            return storyEditModel!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<HttpResponseMessage> DeleteStory(string storyId)
    {
        // Unlike every other delete in this class, this one is a GET with the id in the query
        // string, so the server endpoint must accept GET for it.
        var response = await _httpClient.GetAsync($"api/customer/Project/DeleteStory?storyId=" + storyId);
        return response;
    }

    /// <summary>
    /// Sends no id at all, so the list it returns is not scoped by anything the client supplies.
    /// </summary>
    public async Task<List<ProjectStoryPriority>> GetStoryPriorities()
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetStoryPriorities");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectStoryPriority>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }
    
    /// <summary>
    /// Story file calls follow the project file calls, with ProjectStoryFile entities and story ids
    /// in place of project ids.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectStoryFile(ProjectStoryFile file)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProjectStoryFile", file);
        return response;
    }

    /// <summary>
    /// The story id goes as a JSON string body, as in GetProjectFiles.
    /// </summary>
    public async Task<List<ProjectStoryFile>> GetProjectStoryFiles(string storyId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetProjectStoryFiles", storyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectStoryFile>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// View models for the same story's files; pairs with GetProjectStoryFiles the way the
    /// project-level file pair does.
    /// </summary>
    public async Task<List<CustomerProjectStoryFileViewModel>> GetCustomerProjectStoryFileViewModels(string storyId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetCustomerProjectStoryFileViewModels", storyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectStoryFileViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches one story file entity by file id sent as a JSON string body, and throws on anything
    /// but 200.
    /// </summary>
    public async Task<ProjectStoryFile> GetProjectStoryFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/GetProjectStoryFile", fileId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var file = await response.Content.ReadFromJsonAsync<ProjectStoryFile>();
            return file!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns the raw response, so a failed delete is seen only through the status code.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectStoryFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/DeleteProjectStoryFile", fileId);
        return response;
    }

    /// <summary>
    /// Story comment create and update share CustomerProjectStoryCommentEditModel and differ only
    /// in endpoint path.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectStoryComment(CustomerProjectStoryCommentEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/CreateProjectStoryComment", model);
        return response;
    }

    public async Task<HttpResponseMessage> UpdateProjectStoryComment(CustomerProjectStoryCommentEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/UpdateProjectStoryComment", model);
        return response;
    }

    /// <summary>
    /// Returns the model that UpdateProjectStoryComment takes, keyed by commentId in the query
    /// string.
    /// </summary>
    public async Task<CustomerProjectStoryCommentEditModel> GetProjectStoryCommentById(string commentId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectStoryCommentById?commentId=" + commentId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var storyCommentEditModel = await response.Content.ReadFromJsonAsync<CustomerProjectStoryCommentEditModel>();
            return storyCommentEditModel!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Lists comment view models for one story; replies come from the next method by comment id.
    /// </summary>
    public async Task<List<CustomerProjectStoryCommentViewModel>> GetProjectStoryComments(string storyId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectStoryComments?storyId=" + storyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectStoryCommentViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Takes a story comment id and returns the same view model type as the story-level list.
    /// </summary>
    public async Task<List<CustomerProjectStoryCommentViewModel>> GetProjectStoryCommentReplies(string commentId)
    {
        var response = await _httpClient.GetAsync($"api/customer/Project/GetProjectStoryCommentReplies?commentId=" + commentId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<CustomerProjectStoryCommentViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Same POST-a-JSON-string delete shape as the other comment deletes.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectStoryComment(string commentId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/customer/Project/DeleteProjectStoryComment", commentId);
        return response;
    }
    
    /// <summary>
    /// From here the paths start with api/Customer, capitalized; the strings are sent exactly as
    /// written, so server routes must match them.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPost(CustomerProjectPostEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/CreateProjectPost", model);
        return response;
    }

    public async Task<HttpResponseMessage> UpdateProjectPost(CustomerProjectPostEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/UpdateProjectPost", model);
        return response;
    }

    /// <summary>
    /// Sends the post id as a JSON string body and returns the response unchecked.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPost(string postId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/DeleteProjectPost", postId);
        return response;
    }

    /// <summary>
    /// Unlike the other list reads, this one returns an envelope around the grid rows rather than a
    /// bare list, with the filter model posted as the body.
    /// </summary>
    public async Task<TelerikDataEnvelope<ProjectPostGridViewModel>> GetProjectPosts(ProjectPostGridFilterModel filterModel)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPosts", filterModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ProjectPostGridViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns the model that UpdateProjectPost takes, keyed by postId in the query string.
    /// </summary>
    public async Task<CustomerProjectPostEditModel> GetProjectPostEditModelById(string postId)
    {
        var response = await _httpClient.GetAsync($"api/Customer/Project/GetProjectPostEditModelById?postId=" + postId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var customerPostEditModel = await response.Content.ReadFromJsonAsync<CustomerProjectPostEditModel>();
            return customerPostEditModel!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }
    
    /// <summary>
    /// Post file calls follow the project and story file calls, using ProjectPostFile entities and
    /// post ids.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPostFile(ProjectPostFile file)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/CreateProjectPostFile", file);
        return response;
    }

    /// <summary>
    /// The post id goes in the body as a JSON string, so the URL carries no id.
    /// </summary>
    public async Task<List<ProjectPostFile>> GetProjectPostFiles(string postId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPostFiles", postId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectPostFile>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Display view models for one post's files, as against the entities from GetProjectPostFiles.
    /// </summary>
    public async Task<List<ProjectPostFileViewModel>> GetProjectPostFileViewModels(string postId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPostFileViewModels", postId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectPostFileViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Reads one post file entity by file id; any status but 200 throws.
    /// </summary>
    public async Task<ProjectPostFile> GetProjectPostFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPostFile", fileId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var file = await response.Content.ReadFromJsonAsync<ProjectPostFile>();
            return file!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Returns the raw response; a delete that fails does not throw here.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPostFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/DeleteProjectPostFile", fileId);
        return response;
    }
    
    /// <summary>
    /// Reply create and update share ProjectPostReplyEditModel and differ only in endpoint.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPostReply(ProjectPostReplyEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/CreateProjectPostReply", model);
        return response;
    }

    public async Task<HttpResponseMessage> UpdateProjectPostReply(ProjectPostReplyEditModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/UpdateProjectPostReply", model);
        return response;
    }

    /// <summary>
    /// Sends the reply id as a JSON string body; the caller checks the returned status.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPostReply(string replyId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/DeleteProjectPostReply", replyId);
        return response;
    }
    
    /// <summary>
    /// Returns the model that UpdateProjectPostReply takes, keyed by replyId in the query string.
    /// </summary>
    public async Task<ProjectPostReplyEditModel> GetProjectPostReplyEditModelById(string replyId)
    {
        var response = await _httpClient.GetAsync($"api/Customer/Project/GetProjectPostReplyEditModelById?replyId=" + replyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var postReplyEditModel = await response.Content.ReadFromJsonAsync<ProjectPostReplyEditModel>();
            return postReplyEditModel!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Replies are listed by their parent post id, passed in the query string rather than the body.
    /// </summary>
    public async Task<List<ProjectPostReplyViewModel>> GetProjectPostReplyModels(string parentPostId)
    {
        var response = await _httpClient.GetAsync($"api/Customer/Project/GetProjectPostReplyModels?parentPostId=" + parentPostId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectPostReplyViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }
    
    /// <summary>
    /// Reply file calls repeat the post file pattern one level down, keyed by reply id.
    /// </summary>
    public async Task<HttpResponseMessage> CreateProjectPostReplyFile(ProjectPostReplyFile file)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/CreateProjectPostReplyFile", file);
        return response;
    }

    /// <summary>
    /// The reply id goes as a JSON string body; the result is the list of reply file entities.
    /// </summary>
    public async Task<List<ProjectPostReplyFile>> GetProjectPostReplyFiles(string replyId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPostReplyFiles", replyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectPostReplyFile>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// View models for the same reply's files, paired with GetProjectPostReplyFiles.
    /// </summary>
    public async Task<List<ProjectPostReplyFileViewModel>> GetProjectPostReplyFileViewModels(string replyId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPostReplyFileViewModels", replyId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var list = await response.Content.ReadFromJsonAsync<List<ProjectPostReplyFileViewModel>>();
            return list!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// Fetches one reply file entity by file id, throwing on any status other than 200.
    /// </summary>
    public async Task<ProjectPostReplyFile> GetProjectPostReplyFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/GetProjectPostReplyFile", fileId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var file = await response.Content.ReadFromJsonAsync<ProjectPostReplyFile>();
            return file!;
        }

        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    /// <summary>
    /// The last delete in the class; like the other POST deletes, it returns the response without
    /// checking it.
    /// </summary>
    public async Task<HttpResponseMessage> DeleteProjectPostReplyFile(string fileId)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Customer/Project/DeleteProjectPostReplyFile", fileId);
        return response;
    }
}
