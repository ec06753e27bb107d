/*
 * Asks the server to start or stop impersonating another user through two GET calls and reduces
 * each reply to a boolean.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace QuareVex.Client.Services.Api.Users
{
    public class ImpersonationService
    {
        private readonly HttpClient _client;

        public ImpersonationService(HttpClient client, ILogger<ImpersonationService> logger)
        {
            _client = client;
        }

        public async Task<bool> StartImpersonation(string userIdToImpersonate)
        {
            var response =
                await _client.GetAsync($"api/Impersonation/StartImpersonation?userIdToImpersonate={userIdToImpersonate}");

            // True only for a 2xx status. A 4xx or 5xx reply yields false rather than an
            // exception, but network failures still throw from GetAsync.
            return response?.IsSuccessStatusCode ?? false;
        }

        public async Task<bool> EndImpersonationAsync()
        {
            var response =
                await _client.GetAsync($"api/Impersonation/EndImpersonation");

            return response?.IsSuccessStatusCode ?? false;
        }
    }
}
