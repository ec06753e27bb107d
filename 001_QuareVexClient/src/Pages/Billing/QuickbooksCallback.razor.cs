/*
 * Landing page for the QuickBooks redirect: it reads code and realmId from the query string, sends
 * them to the service to get a bearer token, then returns to the billing page.
 */
using Microsoft.AspNetCore.Authorization;
using System.Web;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Shared.Models.Quickbooks;

namespace QuareVex.Client.Pages.Billing;

public partial class QuickbooksCallback
{
    [Inject]
    QuickbooksService QuickbooksService { get; set; }

    [Inject]
    NavigationManager NavManager { get; set; }

    [Inject]
    StateContainer StateContainer { get; set; } = default!;
    [Inject]
    IAuthorizationService AuthService { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        var uri = NavManager.ToAbsoluteUri(NavManager.Uri);

        // Get returns null for a missing parameter, and nulls go into the model unchecked.
        var code = HttpUtility.ParseQueryString(uri.Query).Get("code");
        var realmId = HttpUtility.ParseQueryString(uri.Query).Get("realmId");

        await QuickbooksService.GetBearerToken(new QuickbooksCallbackModel() { Code = code, RealmId = realmId });

        // Runs only after the token request has finished.
        NavManager.NavigateTo("/billing/quickbooks", false, false);
    }
}
