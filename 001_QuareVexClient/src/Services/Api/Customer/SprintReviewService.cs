/*
 * Calls the customer sprint review endpoints through the injected HttpClient. The grid call posts
 * a filter model and accepts only 200 OK, deserializing a TelerikDataEnvelope of rows and throwing
 * an Exception that names the status otherwise. The PDF request call posts its request model and
 * returns the raw response unchecked for the caller to read.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Shared;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.SprintReviews;
using QuareVex.Shared.Models.StatementsOfWork;

namespace QuareVex.Client.Services.Api.Customer
{
    public class SprintReviewService
    {
        private readonly HttpClient client;

        public SprintReviewService(HttpClient client, ILogger<SprintReviewService> logger, StateContainer stateContainer)
        {
            this.client = client;
        }


        public async Task<TelerikDataEnvelope<SprintReviewGridViewModel>?> GetClientSprintReviewGridModels(SprintReviewGridFilterModel filterModel)
        {
            var response = await client.PostAsJsonAsync("api/customer/SprintReview/GetClientSprintReviewGridModels", filterModel);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SprintReviewGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }


        /// <summary>
        /// The response comes back unchecked, so the caller must verify the status before reading
        /// the body bytes.
        /// </summary>
        public async Task<HttpResponseMessage> CreateSprintReviewByteArray(SprintReviewPdfRequestModel model)
        {
            return await client.PostAsJsonAsync("api/customer/SprintReview/CreateSprintReviewByteArray", model);
        }
    }
}
