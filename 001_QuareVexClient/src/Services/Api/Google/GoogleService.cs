/*
 * Relays Google-related requests to the app server's api/Google endpoints and deserializes the
 * JSON replies. Drive browsing has three levels: all team drives, the folders of one drive by
 * driveId, and the subfolders of one folder by folderId. Document creation returns the raw
 * response. The two grid calls post a filter model and read a TelerikDataEnvelope. No method here
 * checks the status code before reading the body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Google;

namespace QuareVex.Client.Services.Api.Google
{
    public class GoogleService
    {
        private HttpClient _httpClient;

        public GoogleService(HttpClient client, ILogger<BillablesService> logger)
        {
            _httpClient = client;
        }

        public async Task<GoogleAuthResponse> Authorize()
        {
            var request = await _httpClient.GetAsync($"api/Google/Authorize");

            // The body is read whatever the status, so an error reply reaches the caller only as
            // whatever JSON deserialization makes of it, or as a JsonException.
            return await request.Content.ReadFromJsonAsync<GoogleAuthResponse>();
        }

        public async Task<List<GoogleDriveItemViewmodel>> GetTeamDrives()
        {
            var request = await _httpClient.GetAsync($"api/Google/GetTeamDrives");

            return await request.Content.ReadFromJsonAsync<List<GoogleDriveItemViewmodel>>();
        }

        public async Task<List<GoogleDriveItemViewmodel>> GetTeamDriveFolders(string driveId)
        {
            var request = await _httpClient.GetAsync($"api/Google/GetTeamDriveFolders?driveId={driveId}");

            return await request.Content.ReadFromJsonAsync<List<GoogleDriveItemViewmodel>>();
        }

        public async Task<List<GoogleDriveItemViewmodel>> GetTeamFolderSubFolders(string folderId)
        {
            var request = await _httpClient.GetAsync($"api/Google/GetTeamFolderSubFolders?folderId={folderId}");

            return await request.Content.ReadFromJsonAsync<List<GoogleDriveItemViewmodel>>();
        }

        public async Task<HttpResponseMessage> CreateGoogleDoc(GoogleDocCreateModel model)
        {
            // The response is returned unread, so the caller must check the status and read any
            // body itself.
            return await _httpClient.PostAsJsonAsync("api/Google/CreateGoogleDoc", model);
        }

        public async Task<TelerikDataEnvelope<GoogleFileGridViewModel>> GetClientGoogleDocGridViewModels(GoogleFileGridFilterModel model)
        {
            var request = await _httpClient.PostAsJsonAsync("api/Google/GetClientGoogleDocGridViewModels", model);

            return await request.Content.ReadFromJsonAsync<TelerikDataEnvelope<GoogleFileGridViewModel>>();
        }

        public async Task<TelerikDataEnvelope<GoogleFileGridViewModel>> GetProjectGoogleDocGridViewModels(GoogleFileGridFilterModel model)
        {
            var request = await _httpClient.PostAsJsonAsync("api/Google/GetProjectGoogleDocGridViewModels", model);

            return await request.Content.ReadFromJsonAsync<TelerikDataEnvelope<GoogleFileGridViewModel>>();
        }
    }
}
