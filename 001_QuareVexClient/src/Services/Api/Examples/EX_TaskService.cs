/*
 * Wraps the example task endpoints for listing, reading, updating, editing and creating tasks,
 * plus reading task statuses. Statuses are cached in the StateContainer passed to the constructor,
 * and the status dropdown is built from that cached list.
 */
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;
using System.Net.Http.Json;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Examples;

public class EX_TaskService
{
    private readonly HttpClient _httpClient;
    private readonly StateContainer _appStateContainer;

    public EX_TaskService(HttpClient client, StateContainer appStateContainer)
    {
        _httpClient = client;
        _appStateContainer = appStateContainer;
    }

    public async Task<List<EX_TaskModel>?> GetTasks()
    {
        return await _httpClient.GetFromJsonAsync<List<EX_TaskModel>>("api/examples_task/GetEX_Tasks");
    }

    public async Task<EX_TaskModel?> GetTask(string id)
    {
        return await _httpClient.GetFromJsonAsync<EX_TaskModel>($"api/examples_task/GetEX_Task?id={id}");
    }

    public async Task<HttpResponseMessage> UpdateTask(EX_TaskUpdateModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_task/UpdateTask", model);
    }

    public async Task<HttpResponseMessage> EditTask(EX_TaskEditModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_task/EditTask", model);
    }

    public async Task<HttpResponseMessage> CreateTask(EX_TaskModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/examples_task/CreateTask", model);
    }

    /// <summary>
    /// Maps each status to a DropdownItem, Id to Value and Name to Name; when no statuses come
    /// back, the result is an empty list rather than null.
    /// </summary>
    public async Task<IEnumerable<DropdownItem>?> GetStatusSelectorAsync()
    {
        var ddls = new List<DropdownItem>();
        var response = await GetStatuses();
        response?.ForEach(m =>
        {
            ddls.Add(new DropdownItem()
            {
                Value = m.Id,
                Name = m.Name
            });
        });

        return ddls;
    }

    public async Task<List<EX_TaskStatus>?> GetStatuses()
    {
        // The ??= operator fetches only while the cached list is null: the first call stores the
        // server's result, and later calls return it without a request. A null body leaves the
        // cache null, so the next call fetches again.
        return _appStateContainer.TaskStatuses ??= await _httpClient.GetFromJsonAsync<List<EX_TaskStatus>>("api/examples_task/GetStatuses");
    }
}
