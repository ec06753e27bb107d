using BlazorAnimate;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;


using QuareVex.Client.Services.Api.Examples;
using QuareVex.Shared;
using QuareVex.Shared.Entities.Examples;

using System.Threading;


namespace QuareVex.Client.Pages.Developer.Examples;

public partial class VirtualizeRecords
{
    private int? _totalPolicies;
    private Virtualize<EX_Policy> _virtualize;
    /// <summary>
    /// Virtualize calls this with the start index and count of the rows it needs for the current
    /// scroll position.
    /// </summary>
    private async ValueTask<ItemsProviderResult<EX_Policy>> LoadPolicies(ItemsProviderRequest request)
    {
        // The count is fetched with every request, for the current search text, and caps how many
        // records can be requested.
        _totalPolicies = await PolicyService.GetActivePolicyCount(_searchText);

        // Calculate how many more records we can take without exceeding the total number of policies
        var numberToTake = Math.Min(request.Count, _totalPolicies.Value - request.StartIndex);

        // Retrieve the policies from the API
        var policies = await PolicyService.GetActiveVirtualized(
            request.StartIndex,
            numberToTake,
            request.CancellationToken,
            _searchText);

        // Virtualize uses this total to size the scroll area, so the full list height exists
        // before those rows are loaded.
        return new ItemsProviderResult<EX_Policy>(policies, _totalPolicies.Value);
    }
    public async Task Enter(KeyboardEventArgs e)
    {
        // Both the main Enter key and the keypad Enter reload the list.
        if(e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            await InvokeAsync(async () => 
            {
                await _virtualize?.RefreshDataAsync();
                StateHasChanged();
            });
        }
    }
    #region INJECTS

    [Inject]
    private EX_PolicyService PolicyService { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }

    #endregion
}
