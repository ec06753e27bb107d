using QuareVex.Shared.Models.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;


namespace QuareVex.Client.Services.Api.Status;

/// <summary>
/// Allows interaction with the Status API server.
/// </summary>

public class StatusService
{
	private readonly HttpClient httpClient;

	/// <summary>
	/// Registers an injectable type with a service URI.
	/// </summary>
	/// <param name="client">An <see cref="HttpClient"/> client instance used to communicate to the server.</param>
	public StatusService(HttpClient client)
	{
		httpClient = client;
	}

	/// <summary>
	/// Gets the status from the Status API.
	/// </summary>
	/// <returns>Task<StatusModel></returns>
	public async Task<StatusModel> GetStatusAsync()
	{
		// GetFromJsonAsync throws HttpRequestException on any non-success status, so callers get
		// an exception rather than a null model when the server is unhealthy.
		return await httpClient.GetFromJsonAsync<StatusModel>($"api/Status/Status");
	}
}
