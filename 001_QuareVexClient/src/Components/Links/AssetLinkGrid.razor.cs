/*
 * Shows asset links in a Telerik grid, scoped by optional client, project, epic, story, task and
 * user ids, with a text search and an inactive toggle. Changing the search text or the toggle
 * resets the grid to page one and rebinds it, which makes the grid call ReadItems. ReadItems
 * debounces the search, builds a filter model and fetches rows through LinkService. Rows can be
 * opened in a new browser window or deleted, and the grid rebinds after each delete.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using QuareVex.Shared.Models.Links;
using QuareVex.Client.Components.Generic;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Links;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Shared.Extensions;
using System.Net;
using QuareVex.Client.Helpers;

namespace QuareVex.Client.Components.Links;

public partial class AssetLinkGrid
{
    /// <summary>
    /// Optional scope ids, copied unchanged into the filter of every read request.
    /// </summary>
    [Parameter]
    public string? ClientId { get; set; }
    [Parameter]
    public string? ProjectId { get; set; }
    [Parameter]
    public string? EpicId { get; set; }
    [Parameter]
    public string? StoryId { get; set; }
    [Parameter]
    public string? TaskId { get; set; }
    [Parameter]
    public string? UserId { get; set; }
    private TelerikGrid<AssetLinkGridViewModel>? _grid;
    private bool _isLoading = false;
    [Inject]
    private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject]
    IJSRuntime JSRuntime { get; set; } = null!;
    [Inject]
    private LinkService LinkService { get; set; } = null!;
    private AssetLinkGridFilterModel Filter { get; set; } = new AssetLinkGridFilterModel();
    DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    [Inject]
    private StateContainer StateContainer { get; set; } = null!;
    [Inject]
    IAuthorizationService AuthService { get; set; } = null!;
    /// <summary>
    /// Passed with the search text to DebounceAsync on each read.
    /// </summary>
    int _minimumChars = 0;
    private int _debounceDelay = 300;
    AssetLinkEditOffcanvas? _editOffcanvas;
    AssetLinkGridFilterModel _filter = new AssetLinkGridFilterModel();


    /// <summary>
    /// When DebounceAsync returns true the read stops without filling args. Otherwise the search
    /// state, the grid's request and the scope ids go to LinkService, and a null response leaves
    /// args unfilled.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
        {
            return;
        }
        var filter = new AssetLinkGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive,
            ClientId = ClientId,
            ProjectId = ProjectId,
            EpicId = EpicId,
            StoryId = StoryId,
            TaskId = TaskId,
            UserId = UserId
        };
        var response = await LinkService.GetLinkGridModels(filter);
        if (response != null)
            response.ToTelerikDataClientResult(args);
        _isLoading = false;
    }
    private async Task ViewLink(string url)
    {
        // Calls the browser's window.open with the target _blank, so the link opens in a new tab
        // or window.
        await JSRuntime.InvokeVoidAsync("open", url, "_blank");
    }
    private async Task DeleteLink(string linkId)
    {
        var response = await LinkService.Delete(linkId);
        // Only HTTP 200 counts as success; every other status shows the error message, and the
        // grid rebinds in both cases.
        if (response.StatusCode == HttpStatusCode.OK)
            MessengerService.AddInformation("Link deleted");
        else
            MessengerService.AddError("Link could not be deleted");
        _grid!.Rebind();
    }
    /// <summary>
    /// The current search text from the filter
    /// </summary>
    private string SearchText
    {
        // A null search text reads as an empty string, so the debounce and the built filter never
        // receive null.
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
    /// <summary>
    /// On filter event rebinds the grid to the updated FilterModel
    /// </summary>
    private void OnFilter()
    {
        // This relies on _grid already being captured from the markup. Returning to page one
        // before the rebind makes the new read start at the first page, not at a page the narrower
        // result may lack.
        _grid!.CurrentPage = 1;
        _grid.Rebind();
    }
    public void ClearFilter()
    {
        // The SearchText setter already resets and rebinds the grid. Replacing Filter afterwards
        // also clears ShowInactive before the final rebind.
        SearchText = "";
        Filter = new AssetLinkGridFilterModel();
        OnFilter();
    }
}
