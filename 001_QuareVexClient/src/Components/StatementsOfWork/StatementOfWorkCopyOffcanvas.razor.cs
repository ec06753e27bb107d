/*
 * Lets the user copy an existing statement of work to a chosen client and project. A parent calls
 * AddEditAsync with the source id. That starts a fresh copy model, shows the panel and loads the
 * client list. Picking a client clears the project and reloads projects for that client. Save
 * sends the model and, on HTTP 200, passes the response text to SowCopied, hides the panel and
 * reports success; any other status reports an error and leaves the panel open.
 */
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.StatementsOfWork;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Components.StatementsOfWork;

public partial class StatementOfWorkCopyOffcanvas : ComponentBase
{
    [Parameter]
    public EventCallback<string> SowCopied { get; set; }
    
    [Inject]
    SowService SowService { get; set; }
    
    [Inject]
    ProjectService ProjectService { get; set; }
    
    [Inject]
    ClientService ClientService { get; set; }
    
    [Inject]
    IHxMessageBoxService MessageBoxService { get; set; }
    
    [Inject]
    IHxMessengerService MessengerService { get; set; }
    
    [Inject]
    StateContainer StateContainer { get; set; }
    
    [Inject]
    Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }
    
    private string _title = "Copy Statement of Work";
    
    private SowCopyModel _copyModel;
    
    HxOffcanvas _offcanvas = default!;
    
    private IEnumerable<DropdownItem> _clients;
    
    /// <summary>
    /// Stays null until a client is picked, because only OnSelectedClientChanged fills it.
    /// </summary>
    private IEnumerable<DropdownItem> _projects;
    
    TelerikEditor _editor = default!;

    protected override void OnInitialized()
    {
        
    }

    public async Task AddEditAsync(string sourceSowId)
    {
        // A new model on every call drops choices left from an earlier copy; the target client and
        // project start unset.
        _copyModel = new SowCopyModel() { SourceSowId = sourceSowId };

        await _offcanvas.ShowAsync();
        // The panel is shown before clients load, so it can open with an empty list;
        // StateHasChanged then renders the loaded clients.
        await LoadDataAsync();

        StateHasChanged();
    }

    protected async Task LoadDataAsync()
    {
        await LoadClients();
    }

    private async Task LoadClients()
    {
        _clients = await ClientService.GetSelector();
    }
    
    private async Task LoadProjects(string clientId)
    {
        _projects = await ProjectService.GetSelectorByClientId(clientId);
        
        StateHasChanged();
    }
    
    private async Task OnSelectedClientChanged(string clientId)
    {
        _copyModel.NewSowClientId = clientId;
        // The project chosen for the previous client is cleared, as it is not in the new list.
        _copyModel.NewSowProjectId = null;
        
        await LoadProjects(clientId);
    }

    private async Task Save()
    {
        var response = await SowService.CopySowFromModel(_copyModel);
        
        // Only exactly 200 counts as success; a 201 or 204 falls to the error branch.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var result = await response.Content.ReadAsStringAsync();
            // The parent gets the raw body text, unparsed.
            await SowCopied.InvokeAsync(result);
            await _offcanvas.HideAsync();
            MessengerService.AddInformation("SOW copied successfully");
        }
        else
        {
            MessengerService.AddError("Error copying SOW");
        }
    }
}
