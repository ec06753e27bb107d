/*
 * Fetches the company setting from the server through the injected HttpClient. A success status
 * returns the deserialized CompanySetting; any other status throws an Exception carrying the
 * reason phrase. Every failure, including network and deserialization errors, is logged with its
 * message and then rethrown, so callers still see the exception.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Client.Services.Api.Company
{
    public class CompanyService
    {
        private readonly HttpClient client;
        private readonly ILogger<ProjectService> logger;

        public CompanyService(HttpClient client, ILogger<ProjectService> logger)
        {
            this.client = client;
            this.logger = logger;
        }

        public async Task<CompanySetting?> GetCompanySetting()
        {
            try
            {
                var response = await client.GetAsync("api/CompanySetting/GetCompanySetting");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<CompanySetting>();
                }
                else
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);
                // The bare throw keeps the original stack trace after the error has been logged.
                throw;
            }
        }
    }
}
