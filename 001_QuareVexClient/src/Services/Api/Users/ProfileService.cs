/*
 * Reads the profile, updates it, and requests a password reset over HTTP. Unlike UserService, none
 * of these calls sends a user id.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Users;

namespace QuareVex.Client.Services.Api.Users
{
    public class ProfileService
    {
        private readonly HttpClient _client;

        public ProfileService(HttpClient client, ILogger<ProfileService> logger)
        {
            _client = client;
        }

        public async Task<UserEditModel> GetAsync()
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so errors
            // reach callers as exceptions, not as null.
            var model = await _client.GetFromJsonAsync<UserEditModel>("api/Profile/GetProfile");
            return model;
        }

        public async Task<ApiResponse<bool?>> UpdateAsync(UserEditModel model)
        {
            var response = await _client.PostAsJsonAsync("api/Profile/Update", model);

            // The response is not checked here; it is handed to ToApiResponse, which shapes it
            // into an ApiResponse for the caller.
            return await response.ToApiResponse<bool?>();
        }

        public async Task<HttpResponseMessage> ResetPasswordAsync()
        {
            // Returns the raw response, so the caller decides how to treat its status.
            return await _client.GetAsync("api/IdentityExtensions/SendUserPasswordReset");
        }
    }
}
