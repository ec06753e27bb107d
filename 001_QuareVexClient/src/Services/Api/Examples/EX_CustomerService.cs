/*
 * Wraps the server's Examples_Customer endpoints for a customer grid and edit form. The grid, add
 * and update calls post JSON models, while single-customer and full-list lookups use GET. The grid
 * call turns any status other than 200 into a plain Exception. Add and update hand their response
 * to the ToApiResponse extension. The GET calls rely on GetFromJsonAsync, which throws
 * HttpRequestException on a non-success status.
 */
using QuareVex.Client.Extensions;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;

using QuareVex.Shared.Models.Generic;
using System.Collections.Generic;

namespace QuareVex.Client.Services.Api.Examples
{
    public class EX_CustomerService
    {
        private HttpClient _httpClient;

        public EX_CustomerService(HttpClient client, ILogger<UserService> logger)
        {
            _httpClient = client;
        }

        public async Task<TelerikDataEnvelope<EX_CustomerGridModel>> GetGridAsync(EX_CustomerGridFilterModel filterModel)
        {
            var request = await _httpClient.PostAsJsonAsync("api/Examples_Customer/GetGrid", filterModel);

            // Only exactly 200 passes, so a 201 or 204 also throws, with text such as "The service
            // returned with status NoContent", since the enum name is interpolated.
            if (request.StatusCode == HttpStatusCode.OK)
            {
                return await request.Content.ReadFromJsonAsync<TelerikDataEnvelope<EX_CustomerGridModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
        }

        public async Task<ApiResponse<string>> AddAsync(EX_CustomerEditModel model)
        {
            var request = await _httpClient.PostAsJsonAsync("api/Examples_Customer/Add", model);

            return await request.ToApiResponse<string>();
        }

        public async Task<ApiResponse<string>> UpdateAsync(EX_CustomerEditModel model)
        {
            var request = await _httpClient.PostAsJsonAsync("api/Examples_Customer/Update", model);

            return await request.ToApiResponse<string>();
        }

        public async Task<EX_CustomerEditModel> GetByIdAsync(string id)
        {
            return await _httpClient.GetFromJsonAsync<EX_CustomerEditModel>($"api/Examples_Customer/GetById?id={id}");
        }

        public async Task<List<EX_Customer>> GetCustomers()
        {
            return await _httpClient.GetFromJsonAsync<List<EX_Customer>>($"api/Examples_Customer/GetCustomers");
        }
    }
}
