/*
 * Submits a new example support request by posting the model as JSON and converting the reply
 * through the ToApiResponse extension into an ApiResponse<string>, so the caller gets a typed
 * result instead of the raw HttpResponseMessage.
 */
using QuareVex.Shared.Models.Examples;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;

namespace QuareVex.Client.Services.Api.Examples;

public class Ex_SupportRequestService
{

    private readonly HttpClient _httpClient;

    public Ex_SupportRequestService(HttpClient client, ILogger<Users.UserService> logger)
    {
        _httpClient = client;
    }

    public async Task<ApiResponse<string>> CreateAsync(EX_NewSupportRequestModel model)
    {
        var response = await _httpClient.PostAsJsonAsync("api/Examples_Support/CreateRequest", model);

        return await response.ToApiResponse<string>();
    }
}
