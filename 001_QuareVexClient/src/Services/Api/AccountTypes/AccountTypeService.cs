/*
 * Wraps the account type HTTP endpoints for the client, posting or getting JSON through the
 * injected HttpClient; the relative api/AccountType paths resolve against that client's base
 * address. Grid loading demands a 200 response and throws otherwise. Create, update and delete
 * hand the raw response to ToApiResponse. The lookups use GetFromJsonAsync, which throws on a
 * non-success status.
 */
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.AccountTypes;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.AccountTypes
{
    public class AccountTypeService
    {
        private HttpClient _httpClient;
        public AccountTypeService(HttpClient client, ILogger<AccountTypeService> logger)
        {
            _httpClient = client;
        }

        public async Task<TelerikDataEnvelope<AccountTypeGridViewModel>> GetGrid(AccountTypeGridFilterModel filterModel)
        {
            var response = await _httpClient.PostAsJsonAsync("api/AccountType/GetGrid", filterModel);
            // Only 200 counts as success here; any other code, including other 2xx codes such as
            // 204, becomes an exception carrying the status.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<AccountTypeGridViewModel>>();
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        public async Task<ApiResponse<AccountTypeEditModel>> Create(AccountTypeEditModel model)
        {
            // The status is not checked here; whatever comes back is converted by ToApiResponse.
            var response = await (await _httpClient.PostAsJsonAsync("api/AccountType/Create", model)).ToApiResponse<AccountTypeEditModel>();
            return response;
        }

        public async Task<ApiResponse<AccountTypeEditModel>> Update(AccountTypeEditModel model)
        {
            var response = await (await _httpClient.PostAsJsonAsync("api/AccountType/Update", model)).ToApiResponse<AccountTypeEditModel>();
            return response;
        }

        public async Task<AccountTypeEditModel> GetById(string id)
        {
            var response = await _httpClient.GetFromJsonAsync<AccountTypeEditModel>("api/AccountType/GetById?id=" + id);
            return response;
        }

        public async Task<AccountTypeEditModel> GetByName(string name)
        {
            // The name is escaped for the query string and null is sent as an empty value; for
            // example "A & B" becomes "A%20%26%20B", so the ampersand does not start a new
            // parameter.
            var response = await _httpClient.GetFromJsonAsync<AccountTypeEditModel>("api/AccountType/GetByName?name=" + Uri.EscapeDataString(name ?? string.Empty));
            return response;
        }

        public async Task<IEnumerable<DropdownItem>> GetSelector()
        {
            var response = await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/AccountType/GetSelector");
            return response;
        }

        public async Task<ApiResponse<string>> Delete(string id)
        {
            var response = await (await _httpClient.DeleteAsync("api/AccountType/Delete?id=" + id)).ToApiResponse<string>();
            return response;
        }
    }
}
