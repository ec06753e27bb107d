/*
 * Loads and saves the user setting and keeps the latest copy in the shared StateContainer, so
 * later reads skip the network. A read goes to the server only while the cached value is null. A
 * successful save replaces the cache with the object the server returns.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Services.Api.Users
{
    public class UserSettingsService
    {
        private readonly HttpClient _client;
        private readonly StateContainer _stateContainer;

        public UserSettingsService(HttpClient client, ILogger<UserSettingsService> logger, StateContainer stateContainer)
        {
            _client = client;
            _stateContainer = stateContainer;
        }

        public async Task<UserSetting> GetUserSetting()
        {
            if (_stateContainer.UserSetting is not null)
            {
                return _stateContainer.UserSetting;
            }

            // If the server replies with JSON null, the cache stays null and the next call fetches
            // again.
            _stateContainer.UserSetting = await _client.GetFromJsonAsync<UserSetting>("api/UserSetting/GetUserSetting");
            return _stateContainer.UserSetting;
        }

        public async Task<UserSetting?> SaveUserSetting(UserSetting setting)
        {
            var response = await _client.PostAsJsonAsync("api/UserSetting/SaveUserSetting", setting);

            if (response.IsSuccessStatusCode)
            {
                _stateContainer.UserSetting = await response.Content.ReadFromJsonAsync<UserSetting>();

                return _stateContainer.UserSetting;
            }

            // On failure the cache is left untouched, so it still holds the last value that was
            // read or saved.
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }
}
