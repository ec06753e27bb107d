/*
 * Calls the server's user endpoints: grid query, lookups, add, update and delete, permission
 * edits, dropdown selectors, and password-reset or activation-text requests. GetGrid and GetById
 * pick a client-scoped endpoint or a global one depending on whether a client id is supplied.
 * Failures surface in three ways. GetFromJsonAsync calls throw on a non-success status. GetGrid
 * and GetSlackUserSelectors throw their own Exception unless the status is exactly 200. The
 * remaining methods return the raw response or an ApiResponse for the caller to check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Permissions;
using QuareVex.Shared.Models.Slack;
using QuareVex.Shared.Models.Users;

namespace QuareVex.Client.Services.Api.Users
{
    public class UserService
    {
        private readonly HttpClient _client;
        public UserService(HttpClient client, ILogger<UserService> logger)
        {
            _client = client;
        }

        public async Task<TelerikDataEnvelope<UserGridModel>?> GetGrid(UserGridFilterModel filterModel)
        {
            // A non-empty ClientId routes to the client-scoped grid endpoint, while null or ""
            // uses the global grid. The same filter body is posted either way.
            var response = !string.IsNullOrEmpty(filterModel.ClientId) ? await _client.PostAsJsonAsync("api/User/GetClientUsersGrid", filterModel)
                : await _client.PostAsJsonAsync("api/User/GetGrid", filterModel);

            // Only 200 counts as success. Any other status, including other 2xx codes such as 204,
            // falls through to the throw.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<UserGridModel>>();
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }

        public async Task<List<UserViewModel>?> GetClientUsers(string clientId)
        {
            // The client id is appended as a path segment, so "abc" requests
            // api/User/GetClientUsers/abc.
            var users = await _client.GetFromJsonAsync<List<UserViewModel>>("api/User/GetClientUsers/" + clientId);
            return users;
        }

        public async Task<UserEditModel?> GetById(string id, string clientId)
        {
            // Same routing rule as GetGrid: with a client id, both id and clientId go to the
            // client-scoped lookup; otherwise only id is sent.
            if (!string.IsNullOrEmpty(clientId))
            {
                return await _client.GetFromJsonAsync<UserEditModel>("api/User/GetClientUserById?id=" + id + "&clientId=" + clientId);
            }

            return await _client.GetFromJsonAsync<UserEditModel>("api/User/GetById?id=" + id);
        }

        public async Task<List<PermissionModel>?> GetUserPermissions(string id)
        {
            var permissions = await _client.GetFromJsonAsync<List<PermissionModel>>("api/User/GetUserPermissions?id=" + id);

            return permissions;
        }

        public async Task<HttpResponseMessage> UpdateUserPermissions(List<string> perms, string userId)
        {
            // The user id travels in the query string and the permission list is the JSON body.
            // The raw response is returned unchecked.
            var response = await _client.PostAsJsonAsync("api/User/UpdateUserPermissions?userId=" + userId, perms);

            return response;
        }

        public async Task<ApiResponse<string>> Add(UserEditModel model)
        {
            var response = await _client.PostAsJsonAsync("api/User/Add", model);
            return await response.ToApiResponse<string>();
        }

        public async Task<ApiResponse<string>> Update(UserEditModel model)
        {
            var response = await _client.PostAsJsonAsync("api/User/Update", model);
            return await response.ToApiResponse<string>();
        }

        public async Task<IEnumerable<DropdownItem>?> GetSelector()
        {
            return await _client.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/User/GetSelector");
        }
        public async Task<IEnumerable<DropdownItem>?> GetObnoliaSelector()
        {
            return await _client.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/User/GetObnoliaSelector");
        }

        public async Task<HttpResponseMessage> ResetPassword(string userId)
        {
            return await _client.GetAsync("api/IdentityExtensions/SendUserPasswordReset?userId=" + userId);
        }

        public async Task<HttpResponseMessage> UserActivationText(string userId)
        {
            return await _client.GetAsync("api/IdentityExtensions/SendUserActivationText?userId=" + userId);
        }
        public async Task<ApiResponse<string>> Delete(UserEditModel model)
        {
            // Deletion posts the whole edit model rather than just an id.
            var response = await _client.PostAsJsonAsync("api/User/Delete", model);
            return await response.ToApiResponse<string>();
        }

        public async Task<IEnumerable<DropdownItem>> GetSlackUserSelectors(bool forceRefresh)
        {
            // A bool interpolates as "True" or "False", so the query reads forceRefresh=True or
            // forceRefresh=False.
            var response = await _client.GetAsync($"api/User/GetSlackUserSelectors?forceRefresh={forceRefresh}");

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var content = await response.Content.ReadFromJsonAsync<List<SlackUserModel>>();

                // Each Slack user becomes a dropdown item, with DisplayName as the shown name and
                // UserId as the value. Select is deferred, so the projection runs only when the
                // caller enumerates the result.
                return content.Select(x => new DropdownItem()
                    { Name = x.DisplayName, Value = x.UserId });
            }

            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }
}
