using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;


namespace QuareVex.Client.Services.Api.Examples
{
    /// <summary>
    /// Sample ACH screen client; bank lookup calls the routing-number service at the address of the
    /// RoutingNumberLookupUrl setting instead of the app server.
    /// </summary>
    public class EX_AchService
    {
        private HttpClient _httpClient;
        private IConfiguration _configuration;

        public EX_AchService(HttpClient client, ILogger<UserService> logger, IConfiguration configuration)
        {
            _httpClient = client;
            _configuration = configuration;
        }

        public async Task<EX_AchBankResponse> GetBankInfo(string routingNumber)
        {

            // The routing number is appended to the setting's address without escaping or
            // validation.
            return await _httpClient.GetFromJsonAsync<EX_AchBankResponse>(_configuration["RoutingNumberLookupUrl"] + routingNumber);

        }

        public async Task<HttpResponseMessage> SaveAch(EX_AchAuthorization ach)
        {

            // Posts the authorization entity itself rather than an edit model.
            return await _httpClient.PostAsJsonAsync("api/Example_Ach/SaveAch", ach);
        }

    }
}
