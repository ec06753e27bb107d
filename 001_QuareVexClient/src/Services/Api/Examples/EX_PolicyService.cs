/*
 * Reads active example policies, either all at once or a page at a time with an optional search
 * filter. It also fetches a matching count, which a virtualized list can use to size itself.
 */
using System.Net.Http.Json;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;

namespace QuareVex.Client.Services.Api.Examples;

public class EX_PolicyService
{

    private readonly HttpClient _httpClient;

    public EX_PolicyService(HttpClient client, ILogger<Users.UserService> logger)
    {
        _httpClient = client;
    }
    
    public async Task<List<EX_Policy>?> GetActive()
    {
        return await _httpClient.GetFromJsonAsync<List<EX_Policy>?>("api/Examples_Policy/GetActive");
    }
    
    public async Task<List<EX_Policy>?> GetActiveVirtualized(int startIndex, int numPolicies, CancellationToken token, string? searchTerm)
    {
        // A null term leaves out the searchText parameter entirely, while an empty string still
        // adds it. For example, start 20, count 10 and term "fire claim" request
        // ...startIndex=20&numPolicies=10&searchText=fire%20claim.
        if (searchTerm is not null)
        {
            return await _httpClient.GetFromJsonAsync<List<EX_Policy>?>($"api/Examples_Policy/GetActiveVirtualized?startIndex={startIndex}&numPolicies={numPolicies}&searchText={Uri.EscapeDataString(searchTerm)}", token);
        }
        return await _httpClient.GetFromJsonAsync<List<EX_Policy>?>($"api/Examples_Policy/GetActiveVirtualized?startIndex={startIndex}&numPolicies={numPolicies}", token);
    }

    public async Task<int> GetActivePolicyCount(string? searchTerm)
    {
        // Here a null term becomes an empty searchText value, so the parameter is always present
        // in the query.
        return await _httpClient.GetFromJsonAsync<int>($"api/Examples_Policy/GetActivePolicyCount?searchText={Uri.EscapeDataString(searchTerm ?? "")}");
    }
}
