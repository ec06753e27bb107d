/*
 * Client-side wrapper over the server's api/Pto endpoints for two record kinds, PTO requests and
 * employee sick days. Each kind has the same five calls: a filtered grid page, one edit model by
 * id, create, update and delete. Every method sends one request through the injected HttpClient,
 * whose BaseAddress decides the host, and treats only status 200 as success. Any other status
 * becomes a plain Exception carrying the status code, and no state is kept between calls besides
 * the client.
 */
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Services.Api.Projects;
using System.Net.Http.Json;
using System.Text.Json;
using System.Web;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;

using QuareVex.Shared.Models.EmployeeSickDays;
using QuareVex.Shared.Models.Pto;
namespace QuareVex.Client.Services.Api.Pto;
public class PtoService
{
    /// <summary>
    /// Supplied through the constructor; every call below resolves its relative api/Pto path
    /// against this client's BaseAddress.
    /// </summary>
    HttpClient _client;
    
    public PtoService(HttpClient client, ILogger<ProjectService> logger)
    {
        _client = client;
    }

    public async Task<TelerikDataEnvelope<EmployeePtoRequestGridViewModel>> GetEmployeePtoRequestGridModels(EmployeePtoRequestGridFilterModel filterModel)
    {
        // The filter model is serialized as the JSON body, and the reply is read as a
        // TelerikDataEnvelope of grid rows.
        var response = await _client.PostAsJsonAsync($"api/Pto/GetEmployeePtoRequestGridModels", filterModel);
        // Only exactly 200 counts as success, so a 201 or 204 from the server would also end in
        // the exception below.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // ReadFromJsonAsync returns null when the body is the JSON literal null, so callers
            // can receive a null envelope.
            var content = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<EmployeePtoRequestGridViewModel>>();
            return content;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    public async Task<PtoRequestEditModel> GetEditModelById(string id)
    {
        // The id goes into the query string as given, with no encoding, so it must already be
        // URL-safe; for example id 42 yields api/Pto/GetEditModelById?id=42.
        var url = $"api/Pto/GetEditModelById?id={id}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<PtoRequestEditModel>();
            return content;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    /// <summary>
    /// On 200 the raw response is returned rather than a parsed body, leaving the caller to read
    /// any content the server sends back.
    /// </summary>
    public async Task<HttpResponseMessage> CreatePtoRequest(PtoRequestEditModel model)
    {
        var url = $"api/Pto/CreatePtoRequest";
        var response = await _client.PostAsJsonAsync(url, model);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return response;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    /// <summary>
    /// Same shape as create: both post the full edit model and differ only in endpoint, so the
    /// server tells create from update by route, not by anything in the model.
    /// </summary>
    public async Task<HttpResponseMessage> UpdatePtoRequest(PtoRequestEditModel model)
    {
        var url = $"api/Pto/UpdatePtoRequest";
        var response = await _client.PostAsJsonAsync(url, model);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return response;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    public async Task<HttpResponseMessage> DeletePtoRequest(string id)
    {
        // Deletion is sent as a GET with the id in the query string, not as an HTTP DELETE.
        var url = $"api/Pto/DeletePtoRequest?id={id}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return response;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }


    /// <summary>
    /// The sick-day methods mirror the PTO ones above, with their own models and endpoints under
    /// the same api/Pto route.
    /// </summary>
    public async Task<TelerikDataEnvelope<EmployeeSickDayGridViewModel>> GetEmployeeSickDayGridModels(EmployeeSickDayGridFilterModel filterModel)
    {
        var response = await _client.PostAsJsonAsync($"api/Pto/GetEmployeeSickDayGridModels", filterModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<EmployeeSickDayGridViewModel>>();
            return content;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    public async Task<EmployeeSickDayEditModel> GetEmployeeSickDayEditModelById(string id)
    {
        // As with the PTO lookup, the id is inserted unencoded and must already be URL-safe.
        var url = $"api/Pto/GetEmployeeSickDayEditModelById?id={id}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await response.Content.ReadFromJsonAsync<EmployeeSickDayEditModel>();
            return content;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    public async Task<HttpResponseMessage> CreateEmployeeSickDay(EmployeeSickDayEditModel model)
    {
        var url = $"api/Pto/CreateEmployeeSickDay";
        var response = await _client.PostAsJsonAsync(url, model);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return response;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    public async Task<HttpResponseMessage> UpdateEmployeeSickDay(EmployeeSickDayEditModel model)
    {
        var url = $"api/Pto/UpdateEmployeeSickDay";
        var response = await _client.PostAsJsonAsync(url, model);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return response;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }

    public async Task<HttpResponseMessage> DeleteEmployeeSickDay(string id)
    {
        // Like DeletePtoRequest, this is a GET carrying the id, and a non-200 reply throws instead
        // of returning the response.
        var url = $"api/Pto/DeleteEmployeeSickDay?id={id}";
        var response = await _client.GetAsync(url);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return response;
        }
        else
        {
            throw new Exception($"The service returned with status {response.StatusCode}");
        }
    }
}
