/*
 * Wraps the server's ticket API as async calls over one HttpClient, covering grids, global search,
 * CRUD, comments and files. Methods return results in one of three ways. Some accept only a 200 OK
 * and deserialize the body, throwing otherwise. Some hand the response to the ToApiResponse
 * extension and return its ApiResponse wrapper. The rest return the raw HttpResponseMessage for
 * the caller to inspect. Status, type and severity lists are cached in the injected
 * StateContainer, so only the first call for each goes to the server. Most ids travel as JSON
 * string bodies of POST requests rather than in the URL.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Storyboard;
using QuareVex.Shared.Models.Tickets;

namespace QuareVex.Client.Services.Api.Tickets;

public class TicketService
{
    /// <summary>
    /// Every call uses a relative path such as "api/Ticket/...", so this client needs its
    /// BaseAddress set, or HttpClient rejects the request.
    /// </summary>
    HttpClient dso;
        
    /// <summary>
    /// Holds the ticket lookup caches; a null list there means "not loaded yet", and whoever shares
    /// this container sees the same cached instances.
    /// </summary>
    public readonly StateContainer _stateContainer;
        
    public TicketService(
        HttpClient client,
        ILogger<TicketService> logger,
        StateContainer stateContainer
    ){
        dso = client;
        _stateContainer = stateContainer;
    }
        
    #region Grid

        /// <summary>
        /// Only an exact 200 is accepted; any other status, including other 2xx codes, raises an
        /// Exception carrying just the status code. The response body is not read in that case.
        /// </summary>
        public async Task<TelerikDataEnvelope<TicketGridViewModel>> GetTicketGridModels(TicketGridFilterModel filterModel)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketGridModels", filterModel);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // ReadFromJsonAsync yields null if the body is the JSON literal null, so callers
                // can receive a null envelope.
                var models = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<TicketGridViewModel>>();
                return models;
            }
            else throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        public async Task<TelerikDataEnvelope<TicketGlobalSearchGridViewModel>> GetTicketsGlobalSearchGrid(StoryboardGlobalSearchFilterModel filterModel)
        {
            var response = await dso.PostAsJsonAsync("api/ticket/GetTicketsGlobalSearchGrid", filterModel);
            
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var models = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<TicketGlobalSearchGridViewModel>>();
                return models;
            }
            else throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        /// <summary>
        /// Unlike the grid methods above, this never throws on a non-OK status itself. Turning the
        /// response into the wrapper is left to ToApiResponse, and the caller checks the returned
        /// ApiResponse.
        /// </summary>
        public async Task<ApiResponse<List<TicketGlobalSearchGridViewModel>>> GetTicketCommentsGlobalSearch(StoryboardGlobalSearchFilterModel filterModel)
        {
            var response = await dso.PostAsJsonAsync("api/ticket/GetTicketCommentsGlobalSearch", filterModel);
            var apiResponseModel = await response.ToApiResponse<List<TicketGlobalSearchGridViewModel>>();
            return apiResponseModel;
        }
        
        public async Task<ApiResponse<List<TicketGlobalSearchGridViewModel>>> GetTicketFilesGlobalSearch(StoryboardGlobalSearchFilterModel filterModel)
        {
            var response = await dso.PostAsJsonAsync("api/ticket/GetTicketFilesGlobalSearch", filterModel);
            var apiResponseModel = await response.ToApiResponse<List<TicketGlobalSearchGridViewModel>>();
            return apiResponseModel;
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on a non-success status, so failures
        /// surface as that exception type rather than the generic Exception used elsewhere.
        /// </summary>
        public async Task<List<TicketMobileViewModel>> GetTicketMobileModels()
        {
            var models = await dso.GetFromJsonAsync<List<TicketMobileViewModel>>("api/Ticket/GetTicketMobileModels");
            return models;
        }
        
        #endregion
        
        #region CRUD
        
        /// <summary>
        /// Create and update send the whole edit model and get it back inside an ApiResponse.
        /// Callers read the saved state from the returned Data.
        /// </summary>
        public async Task<ApiResponse<TicketEditModel>> CreateFromEditModel(TicketEditModel ticket)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/CreateFromEditModel", ticket);
            var apiResponseModel = await response.ToApiResponse<TicketEditModel>();
            return apiResponseModel;
        }
        
        public async Task<ApiResponse<TicketEditModel>> UpdateFromEditModel(TicketEditModel ticket)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/UpdateFromEditModel", ticket);
            var apiResponseModel = await response.ToApiResponse<TicketEditModel>();
            return apiResponseModel;
        }

        public async Task<TicketEditModel> GetTicketEditModelByTicketId(string id)
        {
            // The id is serialized as a JSON string, so an id of abc goes out as the body "abc"
            // with quotes. The server endpoint must bind it from the body, not the query.
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketEditModelByTicketId", id);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<TicketEditModel>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        /// <summary>
        /// The server's reply is wrapped as ApiResponse&lt;string&gt;, leaving success checks to
        /// the caller.
        /// </summary>
        public async Task<ApiResponse<string>> MarkTicketAsRead(string id)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/MarkTicketAsRead", id);
            var apiResponse = await response.ToApiResponse<string>();
            return apiResponse;
        }
        
        /// <summary>
        /// Lazy cache: if a list is already in the state container it is returned without a
        /// request. Otherwise the fetched list is stored and returned. An empty list is not null,
        /// so it stays cached as well. Calls that start before the first fetch finishes each send
        /// their own request, and the last one to complete sets the cached value.
        /// </summary>
        public async Task<List<TicketStatus>> GetTicketStatuses()
        {

            if (_stateContainer.TicketStatuses != null) {
                return _stateContainer.TicketStatuses;
            }

            _stateContainer.TicketStatuses = await dso.GetFromJsonAsync<List<TicketStatus>>("api/Ticket/GetTicketStatuses");
            return _stateContainer.TicketStatuses;
        }
        
        public async Task<TicketCountModel> GetTicketStatusCount(TicketGridFilterModel filterModel)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketStatusCount", filterModel);
            var apiResponseModel = await response.ToApiResponse<TicketCountModel>();
            // Only the wrapper's Data is passed on, so any status or message the ApiResponse
            // carries is not visible to the caller.
            return apiResponseModel.Data;
        }

       
        /// <summary>
        /// Same cache-on-first-use rule as GetTicketStatuses, using the TicketTypes slot of the
        /// shared container.
        /// </summary>
        public async Task<List<TicketType>> GetTicketTypes()
        {
            if (_stateContainer.TicketTypes != null) {
                return _stateContainer.TicketTypes;
            }

            _stateContainer.TicketTypes = await dso.GetFromJsonAsync<List<TicketType>>("api/Ticket/GetTicketTypes");
            return _stateContainer.TicketTypes;
        }
        
        /// <summary>
        /// Same cache-on-first-use rule, using the TicketSeverities slot.
        /// </summary>
        public async Task<List<TicketSeverity>> GetTicketSeverities()
        {
            if (_stateContainer.TicketSeverities != null) {
                return _stateContainer.TicketSeverities;
            }

            _stateContainer.TicketSeverities = await dso.GetFromJsonAsync<List<TicketSeverity>>("api/Ticket/GetTicketSeverities");
            return _stateContainer.TicketSeverities;
        }

        /// <summary>
        /// Returns the raw response without checking it; the caller decides what a non-success
        /// status means.
        /// </summary>
        public async Task<HttpResponseMessage> ShelveTicket(string id)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/ShelveTicket", id);
            return response;
        }
        
        public async Task<HttpResponseMessage> UnshelveTicket(string id)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/UnshelveTicket", id);
            return response;
        }
        
        /// <summary>
        /// Same strict 200-only rule as GetTicketEditModelByTicketId, with the id sent as a JSON
        /// string body.
        /// </summary>
        public async Task<TicketQuickViewModel> GetTicketQuickViewModel(string id)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketQuickViewModel", id);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<TicketQuickViewModel>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        public async Task<TicketDetailsModel> GetTicketDetailsModel(string id)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketDetailsModel", id);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<TicketDetailsModel>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        #endregion
        
        #region Misc. functions

        /// <summary>
        /// Not cached, unlike GetTicketStatuses, so each call makes a request. It returns
        /// DropdownItem entries rather than TicketStatus entities.
        /// </summary>
        public async Task<IEnumerable<DropdownItem>> GetTicketStatusesSelector()
        {
            var statuses = await dso.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Ticket/GetTicketStatusesSelector");
            return statuses;
        }
        
        public async Task<IEnumerable<DropdownItem>> GetClientTicketSelector(string clientId)
        {
            // A GET with clientId placed into the query string as given; a non-success status
            // makes GetFromJsonAsync throw.
            var statuses = await dso.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Ticket/GetClientTicketSelector?clientId=" + clientId);
            return statuses;
        }
        
        public async Task<ApiResponse<string>> Delete(string id)
        {
            // Uses the HTTP DELETE verb with the id in the query string, unlike the comment and
            // file deletes, which POST the id as a body.
            var response = await dso.DeleteAsync("api/Ticket/Delete?id=" +id);
            var apiResponseModel = await response.ToApiResponse<string>();
            return apiResponseModel;
        }
        
        public async Task<HttpResponseMessage> UpdateIsStarred(string ticketId, bool isStarred)
        {
            // Changes state through a GET. The bool is formatted by interpolation, so true becomes
            // "isStarred=True" in the URL.
            var response = await dso.GetAsync($"api/Ticket/UpdateIsStarred?ticketId={ticketId}&isStarred={isStarred}");
            return response;
        }
        
        #endregion
        
        #region TicketComments

        /// <summary>
        /// Comment create and update return the raw response; no body is read here, so any
        /// server-assigned values must be read by the caller.
        /// </summary>
        public async Task<HttpResponseMessage> CreateTicketComment(TicketCommentEditModel comment)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/CreateTicketComment", comment);
            return response;
        }
        
        public async Task<HttpResponseMessage> UpdateTicketComment(TicketCommentEditModel comment)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/UpdateTicketComment", comment);
            return response;
        }

        /// <summary>
        /// A 200 with the ticket's comments deserialized as a list; any other status throws with
        /// the status code.
        /// </summary>
        public async Task<List<TicketCommentViewModel>> GetTicketComments(string ticketId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketComments", ticketId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<List<TicketCommentViewModel>>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        /// <summary>
        /// Takes a comment id, not a ticket id, sent as a JSON string body.
        /// </summary>
        public async Task<TicketCommentViewModel> GetTicketCommentById(string commentId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketCommentById", commentId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<TicketCommentViewModel>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        /// <summary>
        /// Deletion is a POST to a dedicated endpoint, with the comment id as a JSON string body.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteTicketComment(string commentId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/DeleteTicketComment", commentId);
            return response;
        }
        
        #endregion

        #region TicketFiles

        /// <summary>
        /// Sends the TicketFile entity itself rather than an edit model, so whatever fields the
        /// entity holds go to the server as serialized.
        /// </summary>
        public async Task<HttpResponseMessage> CreateTicketFile(TicketFile file)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/CreateTicketFile", file);
            return response;
        }

        /// <summary>
        /// Returns TicketFile entities for the ticket; GetTicketFileViewModels below sends the same
        /// body but deserializes view models instead.
        /// </summary>
        public async Task<List<TicketFile>> GetTicketFiles(string ticketId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketFiles", ticketId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<List<TicketFile>>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        public async Task<List<TicketFileViewModel>> GetTicketFileViewModels(string ticketId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketFileViewModels", ticketId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<List<TicketFileViewModel>>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
        
        /// <summary>
        /// Takes a file id and returns the edit view model; non-OK statuses throw.
        /// </summary>
        public async Task<TicketFileEditViewModel> GetTicketFile(string fileId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/GetTicketFile", fileId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var model = await response.Content.ReadFromJsonAsync<TicketFileEditViewModel>();
                return model;
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }

        /// <summary>
        /// Returns the raw response; the caller must check the status to know if the file was
        /// removed.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteTicketFile(string fileId)
        {
            var response = await dso.PostAsJsonAsync("api/Ticket/DeleteTicketFile", fileId);
            return response;
        }

        #endregion
    }
