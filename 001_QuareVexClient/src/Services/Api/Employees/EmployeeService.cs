/*
 * Wraps the employee endpoints over one injected HttpClient and keeps no other state. Create and
 * Update post an edit model and return the raw response only when its status is successful. The
 * grid and list queries post a filter model and read the body only on 200 OK. The single-record,
 * selector and sick-day reads use GetFromJsonAsync. A failing status ends each method with an
 * exception instead of a null or empty result.
 */
using QuareVex.Shared.Models.Employees;
using QuareVex.Shared.Models.Generic;
using System.Net;
using System.Net.Http.Json;

namespace QuareVex.Client.Services.Api.Employees
{
    public class EmployeeService
    {
        private readonly HttpClient _httpClient;

        public EmployeeService(HttpClient client, ILogger<EmployeeService> logger)
        {
            _httpClient = client;
        }

        public async Task<HttpResponseMessage> Create(EmployeeEditViewModel model)
        {
            var response = await _httpClient.PostAsJsonAsync("api/Employee/Create", model);
            // EnsureSuccessStatusCode throws HttpRequestException for any status outside 200–299,
            // so callers get the message only on success and can still read its body.
            response.EnsureSuccessStatusCode();
            return response;
        }

        public async Task<HttpResponseMessage> Update(EmployeeEditViewModel model)
        {
            var response = await _httpClient.PostAsJsonAsync("api/Employee/Update", model);
            response.EnsureSuccessStatusCode();

            return response;
        }

        public async Task<TelerikDataEnvelope<EmployeeGridViewModel>> GetEmployeeGridModels(EmployeeGridFilterModel filterModel)
        {
            HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Employee/GetEmployeeGridModels", filterModel);
            // Only an exact 200 passes here. Any other success code, such as 204, goes to the else
            // branch and throws.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var data = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<EmployeeGridViewModel>>();
                return data;
            }
            else
            {
                // The exception is a plain Exception carrying the status name, for example "The
                // service returned with status NotFound" for a 404, so a catch for
                // HttpRequestException will not catch it.
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        public async Task<EmployeeEditViewModel> GetEmployeeById(string employeeId)
        {
            return await this._httpClient.GetFromJsonAsync<EmployeeEditViewModel>($"api/Employee/GetEmployeeById?employeeId={employeeId}");
        }

        public async Task<IEnumerable<DropdownItem>> GetSelector()
        {
            return await this._httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Employee/GetSelector");
        }

        public async Task<List<EmployeeViewModel>> GetEmployeeViewModels(EmployeeFilterModel filterModel)
        {
            HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Employee/GetEmployeeViewModels", filterModel);
            // The same exact-200 rule applies as in the grid query, and any other status throws
            // the plain Exception below.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var data = await response.Content.ReadFromJsonAsync<List<EmployeeViewModel>>();
                return data;
            }
            else
            {
                throw new Exception($"The service returned with status {response.StatusCode}");
            }
        }

        public async Task<EmployeeSickDaysModel> GetUsersSickDays()
        {
            return await this._httpClient.GetFromJsonAsync<EmployeeSickDaysModel>($"api/Employee/GetUsersSickDays");
        }
    }
}
