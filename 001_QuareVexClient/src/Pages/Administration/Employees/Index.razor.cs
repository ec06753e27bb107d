/*
 * Backs an employee administration page built on a Telerik grid. The grid calls ReadItems for
 * data, which runs the search text through a debounce helper and then fetches rows from
 * EmployeeService using the grid's request and the current Filter values. Changing the search text
 * or the inactive toggle writes into Filter and rebinds the grid from page one, which triggers a
 * fresh read.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Plk.Blazor.DragDrop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Shared;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Employees;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Employees;

public partial class Index : ComponentBase, IDisposable
{
    [Inject] private EmployeeService EmployeeService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] IAuthorizationService AuthService { get; set; }
    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    int _debounceDelay = 300;
    int _minimumChars = 0;
    bool _initialLoad = true;

    EmployeeGridFilterModel Filter { get; set; } = new EmployeeGridFilterModel();

    TelerikGrid<EmployeeGridViewModel> _grid;

    EmployeeEditOffcanvas _editOffcanvas;

    /// <summary>
    /// Does nothing until the offcanvas reference has been set; a null employeeId is passed on
    /// unchanged.
    /// </summary>
    async Task AddEditAsync(string employeeId = null)
    {
        if (_editOffcanvas == null)
            return;

        await _editOffcanvas.AddEditAsync(employeeId);
    }

    async Task ReadItems(GridReadEventArgs args)
    {
        var searchText = SearchText;
        bool skipLoad = await DebounceHelper.DebounceAsync(searchText, _minimumChars, _debounceDelay);

        // When the helper says to skip, this grid request gets no new data.
        if (skipLoad)
        {
            return;
        }

        // Builds a new model rather than passing Filter, so that the grid's paging and sorting
        // request travels with the current search values.
        var filter = new EmployeeGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive
        };

        var gridData = await EmployeeService.GetEmployeeGridModels(filter);
        gridData.ToTelerikDataClientResult(args);
        _initialLoad = false;
    }

    public void Dispose()
    {
    }

    string SearchText
    {
        // Returns an empty string instead of null, so the debounce helper and the filter always
        // receive a string.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }
    void OnFilter()
    {
        // Going back to page one stops a narrowed result from opening on a page beyond its end.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    public void ClearFilter()
    {
        // Replacing the model skips the property setters, so OnFilter has to be called here to
        // reload the grid.
        Filter = new EmployeeGridFilterModel();
        OnFilter();
    }
}
