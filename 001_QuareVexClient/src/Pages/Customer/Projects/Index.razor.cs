/*
 * Shows the customer's projects in a grid and opens an offcanvas editor to add or edit one. The
 * search and show-inactive properties write into the filter model, and each change, like clearing
 * the filter, starts a reload. A reload copies the filter into a request model, fetches grid rows
 * from the project service and re-renders.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Components.Customers.Projects;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Models.Customers.Projects;
using QuareVex.Shared.Models.Projects;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Customer.Projects;

[Layout(typeof(MainLayout))]
public partial class Index : ComponentBase, IDisposable
{
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private CustomerProjectService CustomerProjectService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    
    private ProjectGridFilterModel Filter { get; set; } = new();
    private string _searchText;
    private string SearchText
    {
        // Null search text reads as empty, so both the bound input and the request get an empty
        // string before any search is entered.
        get => Filter.SearchText ?? "";
        set { Filter.SearchText = value; OnFilter(); }
    }
    private bool ShowInactive
    {
        get => Filter.ShowInactive;
        set { Filter.ShowInactive = value; OnFilter(); }
    }
    
    private CustomerProjectEditOffcanvas _editOffcanvas;
    
    private List<ProjectGridViewModel>_projectModels;

    private async Task AddEditAsync(string projectId = null)
    {
        // The offcanvas reference is assigned only once the component has rendered, so a call made
        // before that does nothing.
        if (_editOffcanvas == null)
            return;
        
        await _editOffcanvas.AddEditAsync(projectId, null);
    }
    
    protected override async Task OnInitializedAsync()
    {
        await LoadProjects();
    }

    private async Task LoadProjects()
    {
        // A fresh request is built from the current filter, so each reload reflects the latest
        // setter change or clear.
        var model = new CustomerProjectFilterModel()
        {
            SearchText = SearchText,
            ShowInactive = ShowInactive
        };
        _projectModels = await CustomerProjectService.GetCustomerProjectGridModels(model);
        StateHasChanged();
    }

    private async Task OnRowClick(GridRowClickEventArgs obj)
    {
        if (_editOffcanvas == null)
            return;

        // A row item of any other type becomes null and is ignored; otherwise the editor opens for
        // the clicked project's id.
        var rowData = obj.Item as ProjectGridViewModel;
        
        if (rowData == null)
            return;
        
        await _editOffcanvas.AddEditAsync(rowData.Id, null);
    }
    
    public void Dispose() { }

    private async Task OnFilter()
    {
        await LoadProjects();
    }

    public void ClearFilter()
    {
        // Replacing the whole model resets search text and the inactive flag together, so only one
        // reload runs.
        Filter = new ProjectGridFilterModel();
        OnFilter();
    }
}
