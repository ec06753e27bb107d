/*
 * Fetches shared lookup data and runs small server utilities. States and timezones are cached in
 * the shared StateContainer: each is fetched once and then returned from the container for as long
 * as it is non-null. The other calls go to the server every time and return the value or the raw
 * response.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Web;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Users;

namespace QuareVex.Client.Services.Api.Utilities
{
	public class UtilitiesService
	{
		private readonly HttpClient _client;
		public readonly StateContainer _stateContainer;
		public UtilitiesService(
			HttpClient client,
			ILogger<UtilitiesService> logger, StateContainer stateContainer)
		{
			_client = client;
			_stateContainer = stateContainer;
		}

		public async Task<List<State>> GetStates()
		{
			if (_stateContainer.States is not null)
			{
				return _stateContainer.States;
			}

			_stateContainer.States = await _client.GetFromJsonAsync<List<State>>("api/Utilities/GetStates");
			return _stateContainer.States;
		}

		public async Task<List<DropdownItem>> GetTimezones()
		{
			if (_stateContainer.Timezones is not null)
			{
				return _stateContainer.Timezones;
			}

			_stateContainer.Timezones = await _client.GetFromJsonAsync<List<DropdownItem>>("api/Utilities/GetTimezones");
			return _stateContainer.Timezones;
		}

		public async Task<string> GetClientIpAddress()
		{
			// The body is deserialized as a JSON string, so the endpoint must return a quoted
			// string literal, not plain text.
			return await _client.GetFromJsonAsync<string>("api/Utilities/GetClientIpAddress");
		}

		public async Task<HttpResponseMessage> RefreshUserClaims(string returnUrl = null)
		{
			// returnUrl is sent as the whole JSON body, and the default null serializes as the
			// literal null.
			return await _client.PostAsJsonAsync("api/Utilities/RefreshUserClaims", returnUrl);
		}

		public async Task<HttpResponseMessage> ShareItemToSlackMessage(ShareSlackMessageModel model)
		{
			return await _client.PostAsJsonAsync("api/Utilities/ShareItemToSlackMessage", model);
		}
	}
}
