/*
 * Calls the customer statement-of-work endpoints through the injected HttpClient. The read methods
 * accept only an exact 200 OK and otherwise throw an Exception naming the status code, so a 201 or
 * 204 also counts as a failure. CreateSowByteArray passes the raw response through without any
 * check and leaves status handling to its caller.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using QuareVex.Shared;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.StatementsOfWork;

namespace QuareVex.Client.Services.Api.Customer
{
    public class CustomerSowService
    {
        private readonly HttpClient client;

        public CustomerSowService(HttpClient client, ILogger<CustomerTicketService> logger)
        {
            this.client = client;
        }

        public async Task<TelerikDataEnvelope<SowGridViewModel>?> GetClientSowGridModels(SowGridFilterModel filterModel)
        {
            var response = await client.PostAsJsonAsync("api/customer/Sow/GetClientSowGridModels", filterModel);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SowGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }


        public async Task<HttpResponseMessage> CreateSowByteArray(string sowId)
        {
            // sowId goes into the query string unescaped. The response body is returned unread, so
            // the caller must check the status and read the content itself.
            return await client.GetAsync($"api/customer/Sow/CreateSowByteArray?sowId={sowId}");
        }


        public async Task<SowEditModel?> GetSowEditModel(string sowId)
        {
            var response = await client.GetAsync($"api/customer/Sow/GetSowEditModel?sowId={sowId}");

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                return await response.Content.ReadFromJsonAsync<SowEditModel>();
            else
                throw new Exception($"The service returned with status {response.StatusCode}");
        }


        /// <summary>
        /// The response is returned only when the status is 200, and any other status throws, so a
        /// returned value always means OK.
        /// </summary>
        public async Task<HttpResponseMessage> AddSowSignature(SowSignatureEditModel model)
        {
            var response = await client.PostAsJsonAsync("api/customer/Sow/AddSowSignature", model);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return response;
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }
    }
}
