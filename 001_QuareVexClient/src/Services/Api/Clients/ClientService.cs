/*
 * Gives the client side typed access to the Client API endpoints over one injected HttpClient:
 * client records, grid paging, selectors, files and contacts. Some methods accept only status 200
 * and otherwise throw a generic exception carrying the status. Others rely on HttpClient's JSON
 * helpers, which throw HttpRequestException on failure, or on ToApiResponse. A last group hands
 * back the raw HttpResponseMessage unchecked. Callers therefore need to know which style a method
 * uses to handle errors correctly.
 */
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.ClientContacts;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using System.Net.Http.Json;

namespace QuareVex.Client.Services.Api.Clients;

public class ClientService
{
	private readonly HttpClient _client;

	public ClientService(HttpClient client, ILogger<ClientService> logger)
	{
		_client = client;
	}

	public async Task<ApiResponse<ClientEditViewModel>> Create(ClientEditViewModel client)
	{
		// The id is generated on the client and written into the caller's object before posting.
		// The caller therefore sees the new id even if the request fails, and each call on the
		// same object sends a fresh id.
		client.Id = Guid.NewGuid().ToString();
		var response = await _client.PostAsJsonAsync("api/Client/Create", client);
		return await response.ToApiResponse<ClientEditViewModel>();
	}

	public async Task<ApiResponse<ClientEditViewModel>> Update(ClientEditViewModel client)
	{
		var response = await _client.PostAsJsonAsync("api/Client/Update", client);
		return await response.ToApiResponse<ClientEditViewModel>();
	}

	public async Task<TelerikDataEnvelope<ClientGridViewModel>> GetClientGridModels(ClientGridFilterModel filterModel)
	{
		var response = await _client.PostAsJsonAsync("api/Client/GetClientGridModels", filterModel);
		// Only exactly 200 counts as success here; any other status, even another 2xx, throws. The
		// same rule holds for every lookup below that checks StatusCode.
		if(response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<ClientGridViewModel>>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<ClientEditViewModel> GetClientById(string id)
	{
		var response = await _client.GetAsync($"api/Client/GetClientById?id={id}");
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<ClientEditViewModel>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<ClientEditViewModel> GetClientByProjectId(string projectId)
	{
		var response = await _client.GetAsync($"api/Client/GetClientByProjectId?projectId={projectId}");
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<ClientEditViewModel>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<ClientEditViewModel> GetUsersClient()
	{
		// No parameters are sent, so the result depends only on what the server reads from the
		// request beyond its URL.
		var response = await _client.GetAsync($"api/Client/GetUsersClient");
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<ClientEditViewModel>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<ApiResponse<string>> Delete(string id)
	{
		// Uses HTTP DELETE, and the response body is read as a string payload through
		// ToApiResponse.
		var response = await _client.DeleteAsync($"api/Client/Delete?id={id}");
		return await response.ToApiResponse<string>();
	}

	public async Task<ApiResponse<string>> DeleteContact(string id)
	{
		var response = await _client.DeleteAsync($"api/Client/DeleteContact?id={id}");
		return await response.ToApiResponse<string>();
	}

	public async Task<IEnumerable<DropdownItem>> GetSelector()
	{
		// A non-success status throws HttpRequestException from GetFromJsonAsync rather than the
		// generic exception used elsewhere in this class.
		return await _client.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Client/GetSelector");
	}

	public async Task<IEnumerable<DropdownItem>> GetClientUserSelector(string clientId = null)
	{
		// When clientId is null, the interpolation inserts an empty string, so the URL ends in
		// "clientId=" with no value.
		return await _client.GetFromJsonAsync<IEnumerable<DropdownItem>>($"api/Client/GetClientUserSelector?clientId={clientId}");
	}

	public async Task<HttpResponseMessage> CreateClientFile(ClientFile file)
	{
		// The raw response is returned without a status check. Callers must inspect it themselves,
		// as with DeleteClientFile and the contact create and update calls.
		return await _client.PostAsJsonAsync("api/Client/CreateClientFile", file);
	}

	public async Task<List<ClientFile>> GetClientFiles(string clientId)
	{
		// The bare id string is serialized as a JSON string literal in the body, so abc is sent as
		// "abc" with quotes. The endpoint must read it from the body, not the query. The other
		// methods that post a single id work the same way.
		var response = await _client.PostAsJsonAsync("api/Client/GetClientFiles", clientId);
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<List<ClientFile>>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<List<ClientFileViewModel>> GetClientFileViewModels(string clientId)
	{
		var response = await _client.PostAsJsonAsync("api/Client/GetClientFileViewModels", clientId);
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<List<ClientFileViewModel>>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<ClientFile> GetClientFile(string fileId)
	{
		var response = await _client.PostAsJsonAsync("api/Client/GetClientFile", fileId);
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<ClientFile>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<HttpResponseMessage> DeleteClientFile(string fileId)
	{
		return await _client.PostAsJsonAsync("api/Client/DeleteClientFile", fileId);
	}

	public async Task<HttpResponseMessage> CreateClientContact(ClientContactEditModel model)
	{
		return await _client.PostAsJsonAsync("api/Client/CreateClientContact", model);
	}

	public async Task<HttpResponseMessage> UpdateClientContact(ClientContactEditModel model)
	{
		return await _client.PostAsJsonAsync("api/Client/UpdateClientContact", model);
	}

	public async Task<List<ClientContactViewModel>> GetClientContactViewModels(string clientId)
	{
		var response = await _client.PostAsJsonAsync("api/Client/GetClientContactViewModels", clientId);
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<List<ClientContactViewModel>>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<ClientContactEditModel> GetClientContactEditModel(string contactId)
	{
		var response = await _client.PostAsJsonAsync("api/Client/GetClientContactEditModel", contactId);
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			return await response.Content.ReadFromJsonAsync<ClientContactEditModel>();
		}

		throw new Exception($"The service returned with status {response.StatusCode}");
	}

	public async Task<HttpResponseMessage> DeleteClientContact(string contactId)
	{
		// Unlike DeleteContact, which sends HTTP DELETE, this removal goes out as a GET with the
		// id in the query, and its response is returned unchecked.
		return await _client.GetAsync($"api/Client/DeleteClientContact?contactId={contactId}");
	}

	public async Task<bool> IsClientQuickbooksConnected()
	{
		// The whole body is deserialized as a JSON boolean, so the endpoint has to answer with a
		// bare true or false.
		return await _client.GetFromJsonAsync<bool>("api/Client/IsClientQuickbooksConnected");
	}

	public async Task<List<DropdownItem>> GetClientStatusSelectors()
	{
		// Returns a List rather than the IEnumerable of GetSelector, so callers can index or
		// modify the result directly.
		return await _client.GetFromJsonAsync<List<DropdownItem>>("api/Client/GetClientStatusSelectors");
	}
}
