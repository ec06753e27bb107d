/*
 * Code-behind for a sprint administration grid: the Telerik grid calls ReadItems, which debounces
 * the search text, builds a filter from the search text, grid request and closed-sprint flag, and
 * loads rows from the sprint service. Setting SearchText or ShowClosed writes into the shared
 * Filter, then resets the grid to page one and rebinds it. Row clicks and the add action open the
 * edit offcanvas.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Sprints;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Sprints;
#nullable disable
public partial class Index : IDisposable
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    private DebounceHelper DebounceHelper { get; set; } = new();
    private int _debounceDelay = 300;
    private int _minimumChars;
    private TelerikGrid<SprintGridViewModel> _grid;
    private SprintEditOffcanvas _editOffcanvas;
    private bool _initialLoad = true;

    private async Task ReadItems(GridReadEventArgs args)
    {
        // When the debounce helper returns true, the read stops here and no data is handed back to
        // the grid.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay)) return;
        var filter = new SprintGridFilterModel()
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowClosed = ShowClosed
        };

        var data = await SprintService.GetSprintGridModels(filter);
        // Hands the loaded rows and totals back through args so the grid can render them.
        data.ToTelerikDataClientResult(args);

        _initialLoad = false;
    }

    private void OnRowRender(GridRowRenderEventArgs obj)
    {
        if (obj.Item is not SprintGridViewModel item) return;

        // A null IsCurrent is treated the same as false, so only rows with true get the success
        // styling.
        if (item.IsCurrent.HasValue)
        {
            if (item.IsCurrent.Value)
            {
                obj.Class = "bg-success text-white";
            }
        }
    }

    private async Task AddSprint()
    {
        // Null instead of a sprint id is what separates adding from editing a clicked row.
        await _editOffcanvas.AddEditAsync(null);
    }

    private async Task OnRowClick(GridRowClickEventArgs obj)
    {
        // The offcanvas reference stays null until it has rendered, so early clicks are ignored.
        if (_editOffcanvas == null) return;
        if (obj.Item is not SprintGridViewModel item) return;
        await _editOffcanvas.AddEditAsync(item.Id);
    }


    public void Dispose() { }

    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private bool ShowClosed
    {
        get => Filter.ShowClosed;
        set
        {
            Filter.ShowClosed = value;
            OnFilter();
        }
    }

    SprintGridFilterModel Filter { get; set; } = new();

    private void OnFilter()
    {
        // Going back to page one keeps a narrower result from landing on a page past its end.
        _grid!.CurrentPage = 1;
        _grid!.Rebind();
    }

    public void ClearFilter()
    {
        // The SearchText setter already rebinds; replacing Filter also resets ShowClosed, and the
        // following call rebinds with that fresh filter.
        SearchText = "";
        Filter = new();
        OnFilter();
    }
}
