/*
 * Reads SendGrid event data from the API: a filtered, paged grid envelope by POSTing the filter
 * model as JSON, or every event of one message by GET. Both calls deserialize the JSON body on 200
 * OK and throw otherwise, with the status code in the message.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sendgrid;

namespace QuareVex.Client.Services.Api.Sendgrid;

public class SendgridService
{
    private readonly HttpClient _apiClient;

    public SendgridService(HttpClient client, ILogger<UserService> logger)
    {
        _apiClient = client;
    }

    public async Task<TelerikDataEnvelope<SendGridEventViewModel>> GetEvents(
        SendgridEventsGridFilterModel filterModel)
    {
        var response = await _apiClient.PostAsJsonAsync("api/SendGrid/GetEvents", filterModel);

        if (response.StatusCode == HttpStatusCode.OK) 
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<SendGridEventViewModel>>();

        throw new Exception($"The service returned with status {response.StatusCode}");

    }

    public async Task<List<SendGridEventViewModel>> GetMessageEvents(string messageId)
    {
        // The message id is appended as a path segment, so an empty id requests the path ending in
        // a slash.
        var response = await _apiClient.GetAsync("api/SendGrid/GetMessageEvents/" + messageId);

        if (response.StatusCode == HttpStatusCode.OK) 
            return await response.Content.ReadFromJsonAsync<List<SendGridEventViewModel>>();

        throw new Exception($"The service returned with status {response.StatusCode}");

    }
}
