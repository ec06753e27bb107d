/*
 * Code-behind for a billing page that links the app to QuickBooks and lists its customers in a
 * Telerik grid. On load it asks the service whether a valid access token exists. Connecting
 * fetches an authorization URL and leaves the app for it. The grid pulls each page on demand
 * through ReadQuickbooksCustomer, and add/edit requests go to the offcanvas component.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Quickbooks;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Billing;

public partial class Quickbooks
{
    [Inject]
    private IJSRuntime jsRuntime { get; set; } = default!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;
    [Inject]
    QuickbooksService QuickbooksService { get; set; }

    [Inject]
    StateContainer StateContainer { get; set; } = default!;

    [Inject]
    IAuthorizationService AuthService { get; set; } = default!;

    private bool initialLoading = true;

    private bool loadingQuickbooksUrl;
    private bool hasAccessToken;
    private bool loadingTest;
    private bool gridLoading;

    private TelerikGrid<QuickbooksCustomerGridViewModel> _customersGrid;
    private QuickbooksCustomerEditOffcanvas? _editOffcanvas;

    protected override async Task OnInitializedAsync()
    {
        hasAccessToken = await QuickbooksService.HasValidAccessToken();
        // initialLoading is cleared only after the token check's await returns.
        initialLoading = false;
    }

    private async Task ConnectToQuickbooks()
    {
        loadingQuickbooksUrl = true;
        string quickbooksUrl = await QuickbooksService.GetAuthorizationURL();
        loadingQuickbooksUrl = false;
        // forceLoad true makes the browser do a full page load instead of Blazor client-side
        // routing.
        NavigationManager.NavigateTo(quickbooksUrl, true);
    }

    private async Task ReadQuickbooksCustomer(GridReadEventArgs args)
    {
        gridLoading = true;
        var filterModel = new QuickbooksCustomersGridFilterModel()
        {
            DataSourceRequest = args.Request
        };
        var result = await QuickbooksService.GetCustomerGridModels(filterModel);
        // When the service returns null, the grid args are left unfilled.
        result?.ToTelerikDataClientResult(args);
        gridLoading = false;
    }

    private async Task AddEditAsync(string? customerId = null)
    {
        // The component reference is only assigned after render, so an earlier call does nothing.
        if (_editOffcanvas == null)
            return;
        
        await _editOffcanvas.AddEditAsync(customerId);
    }
}
