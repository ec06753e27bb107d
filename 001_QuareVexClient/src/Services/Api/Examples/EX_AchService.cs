using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;


namespace QuareVex.Client.Services.Api.Examples
{
    /// <summary>
    /// Sample ACH screen client; bank lookup calls a public routing-number service instead of the
    /// app server.
    /// </summary>
    public class EX_AchService
    {
        private HttpClient _httpClient;

        public EX_AchService(HttpClient client, ILogger<UserService> logger)
        {
            _httpClient = client;
        }

        public async Task<EX_AchBankResponse> GetBankInfo(string routingNumber)
        {

            // This absolute URL goes past the app's BaseAddress, and the routing number is
            // appended without escaping or validation.
            return await _httpClient.GetFromJsonAsync<EX_AchBankResponse>("https://www.routingnumbers.info/api/data.json?rn=" + routingNumber);

        }

        public async Task<HttpResponseMessage> SaveAch(EX_AchAuthorization ach)
        {

            // Posts the authorization entity itself rather than an edit model.
            return await _httpClient.PostAsJsonAsync("api/Example_Ach/SaveAch", ach);
        }

    }
}
