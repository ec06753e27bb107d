/*
 * Wraps the ClientCredentials HTTP endpoints on the injected HttpClient. It covers a filtered grid
 * query, lookups by id, and create, update and delete calls whose responses go through the
 * ToApiResponse extension. No state is kept between calls beyond the HttpClient.
 */
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.ClientCredentials;
using QuareVex.Shared.Models.Generic;
using System.Net.Http.Json;

namespace QuareVex.Client.Services.Api.ClientCredentials;

public class ClientCredentialsService
{
	private readonly HttpClient _client;

	public ClientCredentialsService(HttpClient client, ILogger<ClientCredentialsService> logger)
	{
		_client = client;
	}

	public async Task<TelerikDataEnvelope<ClientCredentialsGridViewModel>> GetGridAsync(ClientCredentialsGridFilterModel filterModel)
	{
		var response = await _client.PostAsJsonAsync("api/ClientCredentials/GetGrid", filterModel);
		// Only status 200 is accepted. Any other code, including other 2xx codes such as 204,
		// falls through to the generic exception.
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ClientCredentialsGridViewModel>>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<string> RequestTextAsync(string id)
	{
		// GetStringAsync throws HttpRequestException on a non-success status, so failures here
		// surface as a different exception type than in GetGridAsync.
		return await _client.GetStringAsync($"api/ClientCredentials/RequestText?id={id}");
	}

	public async Task<ClientCredentialViewModel> GetByIdAsync(string id)
	{
		// GetFromJsonAsync also throws on a non-success status, and a JSON null body yields a null
		// result.
		return await _client.GetFromJsonAsync<ClientCredentialViewModel>($"api/ClientCredentials/GetById?id={id}");
	}

	public async Task<ApiResponse<ClientCredentialViewModel>> CreateAsync(ClientCredentialViewModel model)
	{
		var response = await _client.PostAsJsonAsync("api/ClientCredentials/Create", model);
		// No status check is made here, so what a failed request becomes is left to ToApiResponse.
		return await response.ToApiResponse<ClientCredentialViewModel>();
	}

	public async Task<ApiResponse<ClientCredentialViewModel>> UpdateAsync(ClientCredentialViewModel model)
	{
		var response = await _client.PostAsJsonAsync("api/ClientCredentials/Update", model);
		return await response.ToApiResponse<ClientCredentialViewModel>();
	}

	public async Task<ApiResponse<ClientCredentialViewModel>> DeleteAsync(string id)
	{
		var response = await _client.DeleteAsync($"api/ClientCredentials/Delete?id={id}");
		return await response.ToApiResponse<ClientCredentialViewModel>();
	}
}
