/*
 * Blazor page that lists environments in a Telerik grid with server-side data, a search box and an
 * inactive toggle, and opens an offcanvas to add or edit one. Changing the search text or the
 * toggle writes into Filter, returns the grid to page 1 and rebinds it, which runs ReadItems.
 * ReadItems debounces on the search text, then sends a new filter built from the grid's request to
 * EnvironmentService and passes the response back to the grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Helpers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Telerik.Blazor.Components;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Environment;
using QuareVex.Shared.Models.Environments;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Pages.Administration.Environments;

[Layout(typeof(MainLayout))]
[Route($"/administration/environments")]
public partial class Index : ComponentBase, IDisposable
{
  [Inject]
  private NavigationManager NavigationManager { get; set; } = null!;
  [Inject]
  private IHxMessengerService MessengerService { get; set; } = null!;
  [Inject]
  private StateContainer StateContainer { get; set; } = null!;
  [Inject]
  private IAuthorizationService AuthService { get; set; } = null!;
  [Inject]
  protected EnvironmentService EnvironmentService { get; set; } = null!;
  private DebounceHelper DebounceHelper { get; } = new();

  private string? _searchText;

  private bool _initialLoad = true;

  private TelerikGrid<EnvironmentGridViewModel> _grid = null!;

  private EnvironmentEditOffcanvas _editOffcanvas = null!;

  private EnvironmentGridFilterModel Filter { get; set; } = new();

  protected override async Task OnInitializedAsync()
  {
    await base.OnInitializedAsync();
 
  }

  private async Task Edit(EnvironmentGridViewModel application)
  {
    await _editOffcanvas.AddEditAsync(application.Id);
  }

  private async Task Add()
  {
    // A null id asks the offcanvas for a new environment rather than an existing one.
    await _editOffcanvas.AddEditAsync(null); 
  }

  private async Task ReadItems(GridReadEventArgs args)
  {
    // When the debounce returns true, this read stops without querying the service or filling
    // args.
    if (await DebounceHelper.DebounceAsync(SearchText))
      return;

    // Send the request
    EnvironmentGridFilterModel filter = new()
    {
      SearchText = SearchText,
      DataSourceRequest = args.Request,
      ShowInactive = ShowInactive
    };
    
    var response = await EnvironmentService.GetGrid(filter);
    response.ToTelerikDataClientResult(args);
    _initialLoad = false;
  }

  public void Dispose()
  {
  }

  private string SearchText
  {
    // A null search text is read as an empty string, so the debounce and the request never get
    // null.
    get => Filter.SearchText ?? "";
    set
    {
      Filter.SearchText = value;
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
    // Going back to page 1 keeps a narrower result from being requested at a page it may no longer
    // have.
    _grid.CurrentPage = 1;
    _grid.Rebind();
  }
  
  public async Task ClearFilter()
  {
    // Replacing the model clears both the search text and the inactive flag without their setters,
    // so OnFilter is called here.
    Filter = new EnvironmentGridFilterModel();
    OnFilter();
  }

}
