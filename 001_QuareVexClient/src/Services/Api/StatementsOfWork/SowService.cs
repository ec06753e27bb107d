/*
 * Wraps the statement-of-work HTTP API for the client: each public method makes exactly one
 * request to an "api/Sow/..." route through the injected HttpClient and either deserializes the
 * JSON reply or hands back the raw response. Methods share no state besides that client, so they
 * can be called in any order and every call reflects the server's current data. Most methods treat
 * only status 200 as success and throw a plain Exception naming the status otherwise.
 * SaveSowFilter, CreateSowByteArray, CreateSowFile and DeleteSowFile skip that check and leave the
 * outcome to the caller. Reads take ids in the query string, or, for the file routes, as a JSON
 * string body, while writes post a whole model as JSON.
 */
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.StatementsOfWork;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace QuareVex.Client.Services.Api.StatementsOfWork
{
    /// <summary>
    /// Methods follow one of three shapes: typed read (check 200, deserialize), command (check 200,
    /// return the response) or unchecked pass-through (return the response whatever its status).
    /// </summary>
    public class SowService
    {
        /// <summary>
        /// Every request goes through this client; the routes are relative, so it must carry a
        /// BaseAddress, or HttpClient throws InvalidOperationException before sending.
        /// </summary>
        private HttpClient dsv;
        /// <summary>
        /// Injected alongside the client and exposed read-only to callers; no request in this class
        /// reads from or writes to it.
        /// </summary>
        public readonly StateContainer _stateContainer;

        /// <summary>
        /// Constructed by dependency injection; only the client and the state container are stored.
        /// </summary>
        public SowService(HttpClient client, ILogger<SowService> logger, StateContainer stateContainer)
        {
            dsv = client;
            _stateContainer = stateContainer;
        }

        /// <summary>
        /// Posts the grid filter and returns one page of grid rows wrapped in the envelope type the
        /// grid component consumes.
        /// </summary>
        public async Task<TelerikDataEnvelope<SowGridViewModel>> GetSowGridModels(SowGridFilterModel filterModel)
        {
            // PostAsJsonAsync serializes the filter with System.Text.Json web defaults, so
            // property names go out in camelCase.
            var response = await dsv.PostAsJsonAsync(@"api/Sow/GetSowGridModels", filterModel);
            // The comparison is strict equality with 200, so a 201 or 204 reply also lands in the
            // throwing branch.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Deserialization matches property names case-insensitively; a body of literal
                // JSON null yields a null envelope rather than an exception.
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SowGridViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Stores the filter on the server; the status check and result wrapping are left to
        /// ToApiResponse, so this method throws on no status itself.
        /// </summary>
        public async Task<ApiResponse<string>> SaveSowFilter(SowGridFilterModel filterModel)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/SaveSowFilter", filterModel);
            return await response.ToApiResponse<string>();
        }


        /// <summary>
        /// Returns the saved grid filter, or null when the server has none stored and answers 200
        /// with an empty body.
        /// </summary>
        public async Task<SowGridFilterModel> GetSowFilter()
        {
            var response = await dsv.GetAsync(@"api/Sow/GetSowFilter");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Reading the body as a string first lets an empty reply be detected; HttpClient
                // buffers the content by default, so it can be read again below.
                var responseContent = await response.Content.ReadAsStringAsync();

                // Without this early return an empty body would reach the JSON reader, which
                // throws on zero-length input instead of giving null.
                if (responseContent.Length == 0)
                    return null;

                var filter = await response.Content.ReadFromJsonAsync<SowGridFilterModel>();
                return filter;
            }
            else
            {
                // Unlike the other methods, the error carries the server's response text instead
                // of the status code, so a failed read surfaces the server's own message.
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }


        /// <summary>
        /// Same request and result shape as GetSowGridModels, but on a separate route; a filter
        /// object can be passed to either.
        /// </summary>
        public async Task<TelerikDataEnvelope<SowGridViewModel>> GetClientSowGridModels(SowGridFilterModel filterModel)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/GetClientSowGridModels", filterModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SowGridViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Command shape: the caller receives the undisposed 200 response, owns it, and can read
        /// any body the server returned.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSow(SowEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CreateSow", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The response is returned rather than disposed here, because callers may still
                // need its content stream.
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Sends the whole edit model, not only the changed fields, so whatever the model holds is
        /// what reaches the server.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateSow(SowEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSow", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Posts a copy model, while CopySow below copies by id alone through a GET.
        /// </summary>
        public async Task<HttpResponseMessage> CopySowFromModel(SowCopyModel copyModel)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CopySowFromModel", copyModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// The copy runs through a GET whose only input is the id in the query string; nothing else
        /// is sent.
        /// </summary>
        public async Task<HttpResponseMessage> CopySow(string sowId)
        {
            // The id is interpolated without escaping, so it must already be a value that is valid
            // inside a query string; for example, sowId "42" produces "api/Sow/CopySow?sowId=42".
            var response = await dsv.GetAsync($"api/Sow/CopySow?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Typed read shape: fetches the editable form of one statement of work by id and returns
        /// it deserialized.
        /// </summary>
        public async Task<SowEditModel> GetSowEditModel(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowEditModel?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowEditModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// The three selector lookups below take no arguments and differ only in route, each
        /// returning the dropdown items for one field.
        /// </summary>
        public async Task<IEnumerable<DropdownItem>> GetStatusSelectors()
        {
            var response = await dsv.GetAsync($"api/Sow/GetStatusSelectors");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<IEnumerable<DropdownItem>> GetTypeSelectors()
        {
            var response = await dsv.GetAsync($"api/Sow/GetTypeSelectors");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<IEnumerable<DropdownItem>> GetBillingTypeSelectors()
        {
            var response = await dsv.GetAsync($"api/Sow/GetBillingTypeSelectors");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Deactivation is sent as a GET with the id in the query; a non-200 status throws, just as
        /// in the other commands.
        /// </summary>
        public async Task<HttpResponseMessage> DeactivateSow(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/DeactivateSow?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Unchecked pass-through: any status, including errors, comes back to the caller, who must
        /// inspect IsSuccessStatusCode before reading the content.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSowByteArray(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/CreateSowByteArray?sowId={sowId}");
            return response;
        }

        /// <summary>
        /// Posts the email model and returns the 200 response; any other status throws, even though
        /// the send may already have happened on the server.
        /// </summary>
        public async Task<HttpResponseMessage> SendSOWEmail(SowEmailModel sowEmailModel)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/SendSOWEmail", sowEmailModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Records a signature by posting its edit model; success is judged only by a 200 status.
        /// </summary>
        public async Task<HttpResponseMessage> AddSowSignature(SowSignatureEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/AddSowSignature", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Posts the same filter type the grid uses, so the counts and the grid rows can come from
        /// one filter object.
        /// </summary>
        public async Task<SowCountModel> GetSowStatusCount(SowGridFilterModel filterModel)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/GetSowStatusCount", filterModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowCountModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// The epic, story, comment and item groups below repeat one pattern: create and update
        /// post a model, delete and single reads pass an id in the query, and list reads take the
        /// parent id.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSowEpic(SowEpicEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CreateSowEpic", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<HttpResponseMessage> UpdateSowEpic(SowEpicEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSowEpic", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Deleting goes through a GET keyed by epicId; the story, comment and item deletes further
        /// down work the same way.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteSowEpic(string epicId)
        {
            var response = await dsv.GetAsync($"api/Sow/DeleteSowEpic?epicId={epicId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Lists the epics that belong to one statement of work, keyed by the parent sowId rather
        /// than an epic id.
        /// </summary>
        public async Task<List<SowEpicViewModel>> GetSowEpicViewModels(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowEpicViewModels?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<SowEpicViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Reads the editable form of one epic, whereas GetSowEpicViewModel below returns its
        /// display form for the same id.
        /// </summary>
        public async Task<SowEpicEditModel> GetSowEpicEditModel(string epicId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowEpicEditModel?epicId={epicId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowEpicEditModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<SowEpicViewModel> GetSowEpicViewModel(string epicId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowEpicViewModel?epicId={epicId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowEpicViewModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Returns epic choices scoped to one statement of work, unlike the parameterless selector
        /// lookups above.
        /// </summary>
        public async Task<List<DropdownItem>> GetSowEpicSelectors(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowEpicSelectors?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<DropdownItem>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<HttpResponseMessage> CreateSowStory(SowStoryEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CreateSowStory", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<HttpResponseMessage> UpdateSowStory(SowStoryEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSowStory", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Posts a grid update model to a route separate from UpdateSowStory, so the caller picks
        /// the route to match the payload type.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateSowStoryHours(SowStoryGridUpdateModel updateModel)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSowStoryHours", updateModel);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<HttpResponseMessage> DeleteSowStory(string storyId)
        {
            var response = await dsv.GetAsync($"api/Sow/DeleteSowStory?storyId={storyId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Takes the same SowStoryEditModel as UpdateSowStory but posts it to the route for table
        /// edits.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateSowStoryTableItem(SowStoryEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSowStoryTableItem", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// GetSowEpicStories filters by epicId and GetSowStories below by sowId; both return the
        /// same view model type.
        /// </summary>
        public async Task<List<SowStoryViewModel>> GetSowEpicStories(string epicId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowEpicStories?epicId={epicId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<SowStoryViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<List<SowStoryViewModel>> GetSowStories(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowStories?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<SowStoryViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<SowStoryEditModel> GetSowStoryEditModel(string storyId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowStoryEditModel?storyId={storyId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowStoryEditModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<SowStoryViewModel> GetSowStoryViewModel(string storyId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowStoryViewModel?storyId={storyId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowStoryViewModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// The integer is formatted into the query next to the id; for storyId "7" and sortOrder 3
        /// the request is "api/Sow/UpdateSowStorySortOrder?storyId=7&amp;sortOrder=3".
        /// </summary>
        public async Task<HttpResponseMessage> UpdateSowStorySortOrder(string storyId, int sortOrder)
        {
            var response = await dsv.GetAsync($"api/Sow/UpdateSowStorySortOrder?storyId={storyId}&sortOrder={sortOrder}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Comment create and update post the same edit model type to two separate routes.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSowComment(SowCommentEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CreateSowComment", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<HttpResponseMessage> UpdateSowComment(SowCommentEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSowComment", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Returns every comment for one statement of work, keyed by the parent sowId.
        /// </summary>
        public async Task<List<SowCommentViewModel>> GetSowComments(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowComments?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<SowCommentViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<SowCommentEditModel> GetSowCommentEditModel(string commentId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowCommentEditModel?commentId={commentId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowCommentEditModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Removes a comment by id through a GET; only a 200 reply counts as success.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteSowComment(string commentId)
        {
            var response = await dsv.GetAsync($"api/Sow/DeleteSowComment?commentId={commentId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Unchecked pass-through: the entity is posted as is, and the caller must check the
        /// returned status itself.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSowFile(StatementOfWorkFile file)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CreateSowFile", file);
            return response;
        }

        /// <summary>
        /// The file routes send the id as a JSON body, not as a query parameter.
        /// </summary>
        public async Task<List<StatementOfWorkFile>> GetSowFiles(string sowId)
        {
            // A bare string serializes to a JSON string literal, so sowId "42" travels as the five
            // characters "42" including the quotes, and the server must read a JSON string.
            var response = await dsv.PostAsJsonAsync(@"api/Sow/GetSowFiles", sowId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<StatementOfWorkFile>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Takes the same JSON string body as GetSowFiles but returns grid rows instead of file
        /// entities.
        /// </summary>
        public async Task<List<SowFileGridViewModel>> GetSowFileViewModels(string sowId)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/GetSowFileViewModels", sowId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<SowFileGridViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Returns one file entity, whatever content it carries, after posting fileId as a JSON
        /// string body.
        /// </summary>
        public async Task<StatementOfWorkFile> GetSowFile(string fileId)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/GetSowFile", fileId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<StatementOfWorkFile>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Unchecked like CreateSowFile: a failed delete returns its error response instead of
        /// throwing.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteSowFile(string fileId)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/DeleteSowFile", fileId);
            return response;
        }

        /// <summary>
        /// Item create and update post the same edit model type to two separate routes.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSowItem(SowItemEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/CreateSowItem", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<HttpResponseMessage> UpdateSowItem(SowItemEditModel model)
        {
            var response = await dsv.PostAsJsonAsync(@"api/Sow/UpdateSowItem", model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Removes an item by id through a GET; a non-200 reply throws.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteSowItem(string itemId)
        {
            var response = await dsv.GetAsync($"api/Sow/DeleteSowItem?itemId={itemId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response;
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Returns the item rows for one statement of work, keyed by the parent sowId.
        /// </summary>
        public async Task<List<SowItemViewModel>> GetSowItems(string sowId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowItems?sowId={sowId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<List<SowItemViewModel>>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Reads the editable form of one item, matching the model shape that CreateSowItem and
        /// UpdateSowItem send.
        /// </summary>
        public async Task<SowItemEditModel> GetSowItemEditModel(string itemId)
        {
            var response = await dsv.GetAsync($"api/Sow/GetSowItemEditModel?itemId={itemId}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<SowItemEditModel>();
            }
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }
}
