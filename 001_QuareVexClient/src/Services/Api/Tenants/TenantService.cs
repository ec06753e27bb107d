/*
 * Wraps the tenant and tenant-integration endpoints in typed async calls over an injected
 * HttpClient with relative "api/Tenant/..." paths. Error handling depends on the method. GetGrid
 * and the integration reads accept only status 200 and throw with the status in the message.
 * GetById and GetList use GetFromJsonAsync, which throws HttpRequestException on any non-success
 * status. The add and update calls pass their response to ToApiResponse rather than checking the
 * status themselves.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Tenants;
using QuareVex.Shared.Models.TenantIntegrations;

namespace QuareVex.Client.Services.Api.Tenants;

public class TenantService
{
    private HttpClient _httpClient;
    
    public TenantService(HttpClient client, ILogger<TenantService> logger)
    {
        _httpClient = client;
    }
    
        
    public async Task<TelerikDataEnvelope<TenantGridModel>> GetGrid(TenantGridFilterModel req)
    { 
        var response = await _httpClient.PostAsJsonAsync("api/Tenant/GetGrid", req);
        // Only exactly 200 is accepted, so a 201 or 204 still ends in the exception below, for
        // example "The service returned with status Created".
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<TenantGridModel>>()!;
        throw new Exception($"The service returned with status {response.StatusCode}");
    }
    
            public async Task<TenantEditModel?> GetById(string id)
    { 
        // GetFromJsonAsync throws HttpRequestException for a non-success status such as 404. It
        // returns null only when the server answers with success and a JSON null body.
        return await _httpClient.GetFromJsonAsync<TenantEditModel>("api/Tenant/GetById?id=" + id);
    }
        
    public async Task<ApiResponse<string>> Add(TenantEditModel model)
    {
        // Add and Update post the same TenantEditModel type, so the caller must pick the right
        // route for a new or an existing tenant.
        return await (await _httpClient.PostAsJsonAsync("api/Tenant/Add", model)).ToApiResponse<string>();
    }
        
    public async Task<ApiResponse<string>> Update(TenantEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/Tenant/Update", model)).ToApiResponse<string>();
    }
    
    public async Task<IEnumerable<DropdownItem>?> GetList()
    {
        // The method name and the route differ: this calls GetSelector and returns its dropdown
        // items.
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/Tenant/GetSelector");
    }
    #region TenantIntegration

    public async Task<List<TenantIntegrationViewModel>?> GetTenantIntegrations()
    {
        var response = await _httpClient.GetAsync("api/Tenant/GetTenantIntegrations");
        // Any status other than 200 becomes a plain Exception naming the status. A 200 with a JSON
        // null body returns null.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<TenantIntegrationViewModel>>();
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<TenantIntegrationEditModel?> GetTenantIntegrationById(string id)
    {
        var response = await _httpClient.GetAsync("api/Tenant/GetTenantIntegrationById?id=" + id);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<TenantIntegrationEditModel>();
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<ApiResponse<string>> AddTenantIntegration(TenantIntegrationEditModel model)
    {
        
        // The whole integration edit model is serialized as the body. AddTenantIntegration and
        // UpdateTenantIntegration take the same model type, so choosing between them is up to the
        // caller.
        return await (await _httpClient.PostAsJsonAsync("api/Tenant/AddTenantIntegration", model)).ToApiResponse<string>();
    }
    
    public async Task<ApiResponse<string>> UpdateTenantIntegration(TenantIntegrationEditModel model)
    {       
        return await (await _httpClient.PostAsJsonAsync("api/Tenant/UpdateTenantIntegration", model)).ToApiResponse<string>();
    }
    
    public async Task<IEnumerable<DropdownItem>?> GetTenantIntegrationTypeSelector()
    {
        // This returns lightweight dropdown items for integration types. GetTenantIntegrationTypes
        // below returns full TenantIntegrationType entities from the shared entity namespace.
        var response = await _httpClient.GetAsync("api/Tenant/GetTenantIntegrationTypeSelector");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<IEnumerable<DropdownItem>>();
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    public async Task<List<TenantIntegrationType>?> GetTenantIntegrationTypes()
    {
        var response = await _httpClient.GetAsync("api/Tenant/GetTenantIntegrationTypes");
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<List<TenantIntegrationType>>();
        throw new Exception($"The service returned with status {response.StatusCode}");
    }

    #endregion
}
