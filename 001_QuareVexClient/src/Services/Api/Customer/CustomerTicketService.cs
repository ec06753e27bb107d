/*
 * Calls the customer ticket endpoints for tickets, their comments and their files, all through one
 * injected HttpClient and mostly as JSON POSTs whose body is a model or a bare id string. Methods
 * use three result styles: some wrap the response with ToApiResponse, some demand an exact 200 OK
 * and throw an Exception naming the status otherwise, and some return the raw HttpResponseMessage
 * for the caller to check. Ticket statuses, types and severities are cached in the shared
 * StateContainer, so once a list has been loaded, later calls return it without a request.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Shared;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Customers.Tickets;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Tickets;

namespace QuareVex.Client.Services.Api.Customer
{
    public class CustomerTicketService
    {
        private readonly HttpClient client;

        /// <summary>
        /// Shared state holder. Its TicketStatuses, TicketTypes and TicketSeverities properties act
        /// as a cache that persists across calls for as long as the same container instance is
        /// shared.
        /// </summary>
        public readonly StateContainer _stateContainer;

        public CustomerTicketService(HttpClient client, ILogger<CustomerTicketService> logger, StateContainer stateContainer)
        {
            this.client = client;
            _stateContainer = stateContainer;
        }


        /// <summary>
        /// No status check happens here; the response goes straight to the ToApiResponse extension,
        /// which decides how success and failure are represented.
        /// </summary>
        public async Task<ApiResponse<CustomerTicketEditModel>> CreateFromEditModel(CustomerTicketEditModel ticket)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/CreateFromEditModel", ticket);
            return await response.ToApiResponse<CustomerTicketEditModel>();
        }


        /// <summary>
        /// Posts the full Ticket entity rather than an edit model, and the wrapped result carries a
        /// Ticket.
        /// </summary>
        public async Task<ApiResponse<Ticket>> Update(Ticket ticket)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/Update", ticket);
            return await response.ToApiResponse<Ticket>();
        }


        public async Task<ApiResponse<string>> MarkTicketAsRead(string id)
        {
            // The id is posted as the whole JSON body, so it is serialized as a JSON string
            // literal rather than as an object with an id field.
            var response = await client.PostAsJsonAsync("api/customer/Ticket/MarkTicketAsRead", id);
            return await response.ToApiResponse<string>();
        }


        public async Task<ApiResponse<CustomerTicketEditModel>> UpdateFromEditModel(CustomerTicketEditModel ticket)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/UpdateFromEditModel", ticket);
            return await response.ToApiResponse<CustomerTicketEditModel>();
        }


        /// <summary>
        /// The filter model travels as the POST body, and the reply is a TelerikDataEnvelope of
        /// grid rows shaped by that filter on the server.
        /// </summary>
        public async Task<TelerikDataEnvelope<CustomerTicketGridViewModel>?> GetCustomerTicketGridModels(CustomerTicketGridFilterModel filterModel)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetCustomerTicketGridModels", filterModel);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<CustomerTicketGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        /// <summary>
        /// This is a lookup, but the id is still sent in a POST body as a JSON string rather than
        /// in the URL.
        /// </summary>
        public async Task<CustomerTicketEditModel?> GetTicketEditModelByTicketId(string id)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetTicketEditModelByTicketId", id);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<CustomerTicketEditModel>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on a non-success status. The null-forgiving
        /// operator only silences the nullable warning, so a JSON null body still comes back as
        /// null.
        /// </summary>
        public async Task<IEnumerable<DropdownItem>> 
            GetTicketStatusesSelector()
        {
            return (await client.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/customer/Ticket/GetTicketStatusesSelector"))!;

        }

        /// <summary>
        /// A non-null list in the StateContainer is returned without a request. If the server
        /// answers with JSON null, the cache stays null and the next call asks again.
        /// </summary>
        public async Task<List<TicketStatus>?> GetTicketStatuses()
        {
            if (_stateContainer.TicketStatuses != null)
                return _stateContainer.TicketStatuses;

            _stateContainer.TicketStatuses = 
                (await client.GetFromJsonAsync<List<TicketStatus>>($"api/customer/Ticket/GetTicketStatuses"));

            return _stateContainer.TicketStatuses;
        }

        /// <summary>
        /// Same cache-on-first-load pattern as GetTicketStatuses, using the TicketTypes property.
        /// </summary>
        public async Task<List<TicketType>?> GetTicketTypes()
        {
            if (_stateContainer.TicketTypes != null)
                return _stateContainer.TicketTypes;

            _stateContainer.TicketTypes =
                (await client.GetFromJsonAsync<List<TicketType>>($"api/customer/Ticket/GetTicketTypes"));

            return _stateContainer.TicketTypes;
        }
        /// <summary>
        /// Same cache-on-first-load pattern, using the TicketSeverities property.
        /// </summary>
        public async Task<List<TicketSeverity>?> GetTicketSeverities()
        {
            if (_stateContainer.TicketSeverities != null)
                return _stateContainer.TicketSeverities;

            _stateContainer.TicketSeverities =
                (await client.GetFromJsonAsync<List<TicketSeverity>>($"api/customer/Ticket/GetTicketSeverities"));

            return _stateContainer.TicketSeverities;
        }

        /// <summary>
        /// The raw response is returned unchecked, so callers must inspect IsSuccessStatusCode
        /// themselves; UnshelveTicket behaves the same way.
        /// </summary>
        public async Task<HttpResponseMessage> ShelveTicket(string id)
        {
            return await client.PostAsJsonAsync("api/customer/Ticket/ShelveTicket", id);
        }

        public async Task<HttpResponseMessage> UnshelveTicket(string id)
        {
            return await client.PostAsJsonAsync("api/customer/Ticket/UnshelveTicket", id);
        }


        public async Task<CustomerTicketQuickViewModel> GetCustomerTicketQuickViewModel(string id)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetCustomerTicketQuickViewModel", id);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<CustomerTicketQuickViewModel>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }


        public async Task<CustomerTicketDetailsModel> GetCustomerTicketDetailsModel(string id)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetCustomerTicketDetailsModel", id);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<CustomerTicketDetailsModel>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }


        /// <summary>
        /// Only the Data of the wrapped response is returned, so any status or error detail the
        /// ApiResponse carries never reaches the caller.
        /// </summary>
        public async Task<TicketCountModel> GetTicketStatusCount(CustomerTicketGridFilterModel filterModel)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetTicketStatusCount", filterModel);
            var apiResponse = await response.ToApiResponse<TicketCountModel>();
            return apiResponse.Data;
        }


        public async Task<HttpResponseMessage> CreateTicketComment(TicketCommentViewModel comment)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/CreateTicketComment", comment);
            // The null-forgiving operator has no runtime effect, and the response is returned
            // whatever its status.
            return response!;
        }


        public async Task<HttpResponseMessage> UpdateTicketComment(TicketCommentViewModel comment)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/UpdateTicketComment", comment);
            return response;
        }


        /// <summary>
        /// Only 200 OK is accepted. Any other status, including 204, throws an Exception that names
        /// the status code.
        /// </summary>
        public async Task<List<TicketCommentViewModel>?> GetTicketComments(string ticketId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetTicketComments", ticketId);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                return await response.Content.ReadFromJsonAsync<List<TicketCommentViewModel>>();

            throw new Exception($"The service returned with status {response.StatusCode}");
        }


        public async Task<TicketCommentViewModel?> GetTicketCommentById(string commentId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetTicketCommentById", commentId);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                return await response.Content.ReadFromJsonAsync<TicketCommentViewModel>();

            throw new Exception($"The service returned with status {response.StatusCode}");
        }


        public async Task<HttpResponseMessage> DeleteTicketComment(string commentId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/DeleteTicketComment", commentId);
            return response!;
        }



        /// <summary>
        /// The whole file model is serialized into the JSON body, and the raw response is returned
        /// without a status check.
        /// </summary>
        public async Task<HttpResponseMessage> CreateTicketFile(TicketFileEditViewModel file)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/CreateTicketFile", file);
            return response;
        }


        /// <summary>
        /// Returns TicketFile entities, while GetCustomerTicketFileViewModels posts the same ticket
        /// id to a separate endpoint and returns view models.
        /// </summary>
        public async Task<List<TicketFile>?> GetTicketFiles(string ticketId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetTicketFiles", ticketId);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                return await response.Content.ReadFromJsonAsync<List<TicketFile>>();

            throw new Exception($"The service returned with status {response.StatusCode}");
        }


        public async Task<List<TicketFileViewModel>?> GetCustomerTicketFileViewModels(string ticketId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetCustomerTicketFileViewModels", ticketId);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                return await response.Content.ReadFromJsonAsync<List<TicketFileViewModel>>();

            throw new Exception($"The service returned with status {response.StatusCode}");
        }


        public async Task<TicketFileEditViewModel?> GetTicketFile(string fileId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/GetTicketFile", fileId);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                return await response.Content.ReadFromJsonAsync<TicketFileEditViewModel>();

            throw new Exception($"The service returned with status {response.StatusCode}");
        }


        /// <summary>
        /// Like the other write and delete calls, this returns the raw response for the caller to
        /// check.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteTicketFile(string fileId)
        {
            var response = await client.PostAsJsonAsync("api/customer/Ticket/DeleteTicketFile", fileId);
            return response;
        }
    }
}
