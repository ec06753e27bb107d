/*
 * Fetches the current user's notifications and flips their read state through the api/notification
 * endpoints. Every method checks IsSuccessStatusCode before going further and throws a plain
 * Exception naming the status for any non-2xx reply, so callers get either data or an exception.
 * The two list calls deserialize the body after the check, and the mark calls return the already
 * checked response. No user id is sent, so whose notifications come back is decided outside these
 * calls.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using QuareVex.Shared.Models.UserNotifications;

namespace QuareVex.Client.Services.Api.Notifications
{
    public class NotificationService
    {
        private HttpClient _httpClient;

        public NotificationService(HttpClient client, Microsoft.Extensions.Logging.ILogger<NotificationService> logger)
        {
            _httpClient = client;
        }

        public async Task<List<UserNotificationViewModel>> GetUnreadUserNotifications()
        {
            var request = await _httpClient.GetAsync("api/notification/GetUnreadUserNotifications");
            
            // Any 2xx status passes, unlike the exact-200 test in the grid calls. A 404 throws
            // with the text "The service returned with status NotFound", since the enum name is
            // interpolated.
            if (request.IsSuccessStatusCode == false)
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
            
            return await request.Content.ReadFromJsonAsync<List<UserNotificationViewModel>>();
        }
        
        public async Task<List<UserNotificationViewModel>> GetUserNotifications()
        {
            var request = await _httpClient.GetAsync("api/notification/GetUserNotifications");
            
            if (request.IsSuccessStatusCode == false)
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
            
            return await request.Content.ReadFromJsonAsync<List<UserNotificationViewModel>>();
        }

        public async Task<HttpResponseMessage> MarkAsRead(string id)
        {
            // Read state is changed with a GET that carries the notification id in the query
            // string.
            var request = await _httpClient.GetAsync($"api/notification/MarkAsRead?id={id}");
            
            if (request.IsSuccessStatusCode == false)
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
            
            // The response is returned only after the status check, so the caller always receives
            // a successful one and need not test it again.
            return request;
        }
        
        public async Task<HttpResponseMessage> MarkAsUnread(string id)
        {
            var request = await _httpClient.GetAsync($"api/notification/MarkAsUnread?id={id}");
            
            if (request.IsSuccessStatusCode == false)
            {
                throw new Exception($"The service returned with status {request.StatusCode}");
            }
            
            return request;
        }
    }
}
