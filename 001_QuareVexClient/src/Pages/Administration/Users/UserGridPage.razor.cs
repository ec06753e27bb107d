/*
 * Provides the page's route parameters, injected services and state for the render tree. The page
 * is reachable for all users, for one tenant or for one client, and it loads that tenant or client
 * for the heading. Filter values live in Filter, and each property setter rebinds the grid.
 * ReadItems builds a fresh filter request from those values plus the grid's paging and sorting
 * request and passes the result back to the grid.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Tenants;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Tenants;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Users;

[Authorize]
[Route("/administration/users")]
[Route("/administration/tenant/{tenantid}/users")]
[Route("/administration/client/{clientid}/users")]
[Layout(typeof(MainLayout))]
[UserGridPage.NoPrerenderWebAssemblyRenderMode]
public partial class UserGridPage : ComponentBase
{

[Inject]private StateContainer StateContainer { get; set; } = null!;

[Inject] private NavigationManager NavigationManager { get; set; } = null!;
[Inject] private IAuthorizationService AuthService { get; set; } = null!;
[Inject] private TenantService TenantService { get; set; } = null!;
[Inject] private ClientService ClientService { get; set; } = null!;
[Inject] private UserService UserService { get; set; } = null!;

[Parameter] public string? TenantId { get; set; }

[Parameter] public string? ClientId { get; set; }

private TelerikGrid<UserGridModel>? _grid;

private UserGridFilterModel Filter { get; set; } = new();
private bool _initialLoad = true;

private TenantEditModel? _tenant;
private ClientEditViewModel? _client;

private UserEditOffcanvas? UserEditOffcanvas { get; set; }

protected override Task OnAfterRenderAsync(bool firstRender)
{
	Filter.TenantId = TenantId;
	return base.OnAfterRenderAsync(firstRender);
}

protected override async Task OnParametersSetAsync()
{
	if (TenantId != null)
	{
		// When the lookup returns null, an empty model is used instead, so the heading shows a
		// blank name rather than staying null.
		_tenant = await TenantService.GetById(TenantId) ?? new TenantEditModel();
	}

	if (ClientId != null)
	{
		_client = await ClientService.GetClientById(ClientId) ?? new ClientEditViewModel();
	}
}

private async Task ReadItems(GridReadEventArgs args)
{
	// A new model is built for every read, pairing the current filter values with the grid's
	// paging, sorting and grouping request.
	UserGridFilterModel model = new()
	{
		SearchText = SearchText,
		DataSourceRequest = args.Request,
		TenantId = TenantId,
		ClientId = ClientId,
		ShowInactive = ShowInactive,
		AccountType = AccountType
	};
	var result = await UserService.GetGrid(model);
	result.ToTelerikDataClientResult(args);

	_initialLoad = false;
}

private async Task AddEditAsync(string? userId = null)
{
	if (UserEditOffcanvas is null)
	{
		return;
	}

	await UserEditOffcanvas.AddEditAsync(userId, TenantId, ClientId);
}

private async Task EditUser(UserGridModel user)
{
	if (UserEditOffcanvas is null) return;
	if (user == null) return;
	await UserEditOffcanvas.AddEditAsync(user.Id, TenantId, ClientId);
}



private string SearchText
{
	// A null search text is returned as an empty string, so the bound input always gets a string
	// value.
	get => Filter.SearchText ?? "";
	set
	{
		Filter.SearchText = value;
		OnFilter();
	}
}



private List<string> AccountType
{
	get => Filter.AccountType;
	set
	{
		Filter.AccountType = value;
		OnFilter();
	}
}


private bool ShowInactive
{
	get => Filter.ShowInactive;
	set
	{
		Filter.ShowInactive = value;
		OnFilter();
	}
}



private void OnFilter()
{
	// The page is reset to 1 before Rebind because a narrower filter could leave the grid on a
	// page beyond the last result.
	_grid!.CurrentPage = 1;
	_grid.Rebind();
}

public void ClearFilter()
{
	// Replacing Filter bypasses the property setters, so all filter values reset with a single
	// OnFilter call.
	Filter = new UserGridFilterModel();
	OnFilter();
}

private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
{
	/// <summary>
	/// The false argument turns off prerendering, so the page renders only once the WebAssembly
	/// runtime is running.
	/// </summary>
	public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
}

}
