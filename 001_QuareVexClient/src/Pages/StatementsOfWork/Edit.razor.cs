/*
 * Code-behind for the Blazor page that creates and edits a statement of work, along with its
 * epics, stories, items, comments, files and billables. Each time parameters are set, it loads the
 * lookup lists in parallel, builds the editor toolbars, and calls LoadInterface. LoadInterface
 * either starts a blank model or fetches the existing one and then its related data. Handlers for
 * the child offcanvases, modals and grids call SowService or ProjectService, report the outcome
 * through the messenger, reload the affected list and rerun CalculateSowTotals. Story selection in
 * _selectedSowStories is shared by the per-epic grids, the totals and Save, which serializes it
 * into the model before create or update.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Content;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Entities;
using QuareVex.Client.Components.StatementsOfWork;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.StatementsOfWork;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using Telerik.SvgIcons;

namespace QuareVex.Client.Pages.StatementsOfWork;

[Layout(typeof(MainLayout))]
[Route("/statementsofwork/edit")]
[Route("/statementsofwork/edit/{sowId}")]
public partial class Edit : IDisposable
{
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] private ProjectService ProjectService { get; set; } = null!;
    [Inject] private ClientService ClientService { get; set; } = null!;
    [Inject] private SowService SowService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    /// <summary>
    /// Null on the plain /statementsofwork/edit route, which LoadInterface treats as a new
    /// statement of work. Save also assigns it after a successful create so the page reloads as an
    /// edit.
    /// </summary>
    [Parameter] public string? SowId { get; set; }

    /// <summary>
    /// Null until LoadInterface has run. Save also sets it back to null briefly, so the form clears
    /// before the reload.
    /// </summary>
    private SowEditModel? _model;

    /// <summary>
    /// Epic dropdown items for this statement of work, loaded only when an existing model has a
    /// ClientId.
    /// </summary>
    private List<DropdownItem>? _sowEpics;

    private TelerikEditor? _descEditor;

    /// <summary>
    /// Together with _selectedProjectEpicStoryIds, this holds the pending project-epic choice that
    /// AddProjectEpicAndStories consumes and then resets to null.
    /// </summary>
    private string? _selectedProjectEpicId;

    private SowReviewAndSignOffcanvas? _sowReviewAndSignOffcanvas;


    private DeleteSowModal? _deleteSowModal;

    /// <summary>
    /// Computed in LoadInterface from the model's StatusId and decides whether billable items are
    /// fetched.
    /// </summary>
    private bool _billingEnabled;

    private bool _projectStoriesEnabled;
    /// <summary>
    /// Set by LoadProjects and true only when the client has at least one project; a null or empty
    /// list leaves it false.
    /// </summary>
    private bool _projectSelectorEnabled;


    private SowEpicEditOffcanvas? _sowEpicEditOffcanvas;
    private SowCommentEditOffcanvas? _sowCommentEditOffcanvas;
    private SowStoryEditOffcanvas? _sowStoryEditOffcanvas;
    private SowItemEditOffcanvas? _sowItemEditOffcanvas;
    private DeleteSowStoryModal? _deleteSowStoryModal;
    private SnippetEditOffcanvas? _snippetEditOffcanvas;
    private StatementOfWorkCopyOffcanvas? _copyOffcanvas;
    private SowEmailOffcanvas? _sowEmailOffcanvas;
    
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; } = null!;

    public List<IEditorTool> _descEditorTools { get; set; } = null!;
    public List<IEditorTool> _noteEditorTools { get; set; } = null!;

    [Inject] public IJSRuntime JS { get; set; } = null!;

    /// <summary>
    /// Totals shown on the page, written by CalculateSowTotals and nullable until it has run.
    /// </summary>
    private string? initiallySelectedTabId;
    private TelerikGrid<SowStoryViewModel>? _storiesGrid;
    private decimal? _totalEstimatedHours;
    private decimal? _totalEstimatedCost;
    private decimal? _totalAdjustedHours;
    private decimal? _totalAdjustedCost;
    private decimal? _totalPerSprintCost;
    private decimal? _totalPerSprintHours;
    private decimal? _totalNumberOfSprints;

    /// <summary>
    /// Nothing is loaded here. Blazor reuses the component when only the route id changes, so
    /// loading lives in OnParametersSetAsync, which runs on every parameter change.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // These lookups don't depend on each other and each writes its own field, so they run
        // concurrently. All of them finish before LoadInterface starts.
        await Task.WhenAll([
            LoadClients(), LoadSprints(), LoadStatuses(), LoadTypes(), LoadBillingTypes()
        ]);

        BuildDescEditorMenu();
        BuildNoteEditorMenu();

        await LoadInterface();
    }

    private async Task LoadInterface()
    {
        // A new statement of work gets only an initial StatusId, and none of the related lists are
        // requested.
        if(SowId is null)
        {
            _model = new()
            {
                StatusId = "88c188b7-6fca-481e-9498-d18cafc50c9d"
            };
        }
        else
        {
            await LoadSowEditModel();

            // Related data is fetched only when the loaded model has a client. If GetSowEditModel
            // returns null or no ClientId, the page shows the model without epics, stories, items
            // or comments.
            if (_model?.ClientId is not null)
            {
                // These run concurrently after _model is set, because several of them read
                // _model.Id or _model.ProjectId directly rather than taking an argument.
                await Task.WhenAll([
                    LoadProjects(_model.ClientId), LoadSowEpicViewModels(_model.Id),
                    LoadSowEpicSelectors(), LoadComments(), LoadSowFiles(),
                    LoadSowItems(_model.Id), LoadProjectEpics(), LoadSowStories(_model.Id)
                ]);

                // Billing is enabled for every status except the id a new model starts with and
                // one other fixed id. For example, a statement of work saved straight after
                // creation keeps the initial status, so billables stay off after the reload.
                _billingEnabled = _model.StatusId is not "88c188b7-6fca-481e-9498-d18cafc50c9d" and not "b85ea1dd-c38b-4a92-bd6b-25aff6440f76";

                if (_billingEnabled)
                {
                    await LoadBillableItems();
                }

                // Runs once more after all loads finish, including the billables when they were
                // fetched, even though LoadSowStories already recalculated.
                await CalculateSowTotals();  
            }
        }
    }

    private async Task LoadProjectEpics()
    {
        if (_model?.ProjectId == null)
        {
            return;
        }

        // Without a ProjectId the early return leaves _projectEpics unchanged. The as cast gives
        // null when the service returns a sequence that isn't a List.
        _projectEpics = await ProjectService.GetProjectEpicSelectors(_model.ProjectId) as List<DropdownItem>;
    }

    private async Task LoadSowStories(string sowId)
    {
        _sowStories = await SowService.GetSowStories(sowId);
        // Selection is rebuilt from the model's saved SelectedStoryIds. For example, saved ids [a,
        // c] and stories a, b, c select a and c, and null saved ids select nothing.
        _selectedSowStories = _model!.SelectedStoryIds is null
            ? []
            : _sowStories.Where(s => _model.SelectedStoryIds.Contains(s.StoryId)).ToList();
        await CalculateSowTotals();
    }

    /// <summary>
    /// Copies a chosen project epic and its chosen stories into this statement of work. If a SOW
    /// epic already links to the same project epic through ProjectEpicId, that epic is reused;
    /// otherwise a new one is created first.
    /// </summary>
    private async Task AddProjectEpicAndStories()
    {
        if (_selectedProjectEpicId is null || _selectedProjectEpicStoryIds is null)
        {
            return;
        }

        var projectEpic = await ProjectService.GetEpicEditModelById(_selectedProjectEpicId);

        if (projectEpic is null)
        {
            return;
        }

        var epic = _epics?.FirstOrDefault(e => e.ProjectEpicId == projectEpic.EpicId);

        if (epic is null)
        {
            var result = await SowService.CreateSowEpic(new SowEpicEditModel
            {
                StatementOfWorkId = _model!.Id,
                Title = projectEpic.Name,
                Description = projectEpic.Description,
                ProjectEpicId = projectEpic.EpicId,
                ProjectId = _model.ProjectId
            });

            // On success the response body is the new SOW epic id as plain text. That id is used
            // to fetch the view model whose EpicId the stories are linked to.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                var sowEpicId = await result.Content.ReadAsStringAsync();

                epic = await SowService.GetSowEpicViewModel(sowEpicId);

                await CreateSowStories(_selectedProjectEpicStoryIds, epic?.EpicId, projectEpic);
            }
            else
            {
                // When epic creation fails, no stories are created, but the pending selection
                // below is still cleared.
                MessengerService.AddError("Failed to create epic. Please contact support.");
            }
        }
        else
        {
            await CreateSowStories(_selectedProjectEpicStoryIds, epic?.EpicId, projectEpic);
        }

        // The pending choice is reset whatever the outcome, and the epics are reloaded so a newly
        // created epic appears.
        _projectStoriesEnabled = false;
        _selectedProjectEpicId = null;
        _selectedProjectEpicStoryIds = null;
        await LoadSowEpicViewModels(_model!.Id);
    }

    /// <summary>
    /// Creates one SOW story per project story id in sequence, each with SortOrder 0 and copied
    /// name, description and estimate. Ids whose project story lookup returns null are skipped
    /// silently. A failed create shows an error, and the loop continues with the next id.
    /// </summary>
    private async Task CreateSowStories(List<string> projectStoryIds, string? sowEpicId, ProjectEpicEditModel projectEpic)
    {
        if (projectStoryIds.Count == 0)
        {
            return;
        }
        
        foreach (var storyId in projectStoryIds)
        {
            var projectStory = await ProjectService.GetStoryEditModelById(storyId);

            if (projectStory is not null)
            {
                var model = new SowStoryEditModel
                {
                    StatementOfWorkId = _model!.Id,
                    Name = projectStory.Name,
                    Description = projectStory.Description,
                    ProjectStoryId = storyId,
                    EstimatedHours = projectStory.EstimatedHours,
                    StatementOfWorkEpicId = sowEpicId,
                    ProjectEpicId = projectEpic.EpicId,
                    ProjectId = projectEpic.ProjectId,
                    SortOrder = 0
                };

                var result = await SowService.CreateSowStory(model);

                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var sowStoryId = await result.Content.ReadAsStringAsync();

                    // The create response body is the new story id, which is used to fetch its
                    // view model.
                    await AddStoryModelToListAndRefresh(sowStoryId);
                }
                else
                {
                    MessengerService.AddError("Error creating stories. Please contact support.");
                }
            }
        }
        
    }

    /// <summary>
    /// Any entry with the same StoryId is removed before the new view model is appended, so
    /// _sowStories holds one copy per story. The story is also marked selected, and StateHasChanged
    /// renders each story as it is added inside the loop.
    /// </summary>
    private async Task AddStoryModelToListAndRefresh(string storyId)
    {
        var viewModel = await SowService.GetSowStoryViewModel(storyId);

        if (viewModel is null)
        {
            return;
        }

        _sowStories?.RemoveAll(s => s.StoryId == viewModel.StoryId);
        _sowStories?.Add(viewModel);
        _selectedSowStories?.Add(viewModel);
        await CalculateSowTotals();
        StateHasChanged(); 
    }

    private async Task LoadSowEditModel()
    {
        _model = await SowService.GetSowEditModel(SowId);
    }

    /// <summary>
    /// Reloads the whole list from the server. The selection is rebuilt from
    /// _model.SelectedStoryIds, so checkbox changes made since the model was loaded are replaced.
    /// </summary>
    private async Task HandleSowStorySaved(string storyId)
    {
        _sowStories = null;

        await LoadSowStories(_model!.Id);
    }

    private async Task HandleSowEpicSaved()
    {
        await LoadSowEpicViewModels(_model!.Id);
        await CalculateSowTotals();
    }

    /// <summary>
    /// Only updates local state: the story leaves both the full list and the selection, and the
    /// totals are recalculated without another fetch.
    /// </summary>
    private async Task HandleSowStoryDeleted(string storyId)
    {
        _sowStories!.RemoveAll(x => x.StoryId == storyId);
        _selectedSowStories?.RemoveAll(x => x.StoryId == storyId);
        
        await CalculateSowTotals();
    }

    private async Task LoadClients()
    {
        _clients = await ClientService.GetSelector() as List<DropdownItem>;
    }

    private async Task LoadStatuses()
    {
        _sowStatuses = await SowService.GetStatusSelectors() as List<DropdownItem>;
    }

    private async Task LoadTypes()
    {
        _sowTypes = await SowService.GetTypeSelectors() as List<DropdownItem>;
    }

    private async Task LoadSprints()
    {
        _sprints = await SprintService.GetOpenSprintSelectors();
        _enhancedSprints = await SprintService.GetOpenEnhancedSprintSelectors();
    }

    private async Task LoadProjects(string clientId)
    {
        _projects = await ProjectService.GetSelectorByClientId(clientId) as List<DropdownItem>;
        _projectSelectorEnabled = _projects?.Count > 0;
    }
    
    private async Task LoadBillingTypes()
    {
        _sowBillingTypes = await SowService.GetBillingTypeSelectors() as List<DropdownItem>;
    }

    /// <summary>
    /// Projects belong to a client, so the previous ProjectId is cleared before the new client's
    /// projects load.
    /// </summary>
    private async Task SelectedClientChanged(string arg)
    {
        _model!.ClientId = arg;
        _model.ProjectId = null;
        await LoadProjects(arg);
    }
    
    private async Task LoadSowEpicViewModels(string sowId)
    {
        _epics = await SowService.GetSowEpicViewModels(sowId);
    }

    private async Task LoadSowItems(string sowId)
    {
        _sowItems = await SowService.GetSowItems(sowId);
    }

    /// <summary>
    /// Deletes only after the user confirms, and treats only HTTP 200 as success before reloading
    /// the items.
    /// </summary>
    private async Task DeleteSowItem(string itemId)
    {
        var confirmed = await MessageBox.ConfirmAsync("Delete Item", "Are you sure you want to delete this item?");

        if (confirmed)
        {
            var result = await SowService.DeleteSowItem(itemId);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Item deleted successfully");
                await LoadSowItems(_model!.Id);
            }
            else
            {
                MessengerService.AddError("Failed to delete item");
            }
        }
    }
    
    /// <summary>
    /// The false argument navigates to the list within the app without forcing a full page reload.
    /// </summary>
    public async Task SowDeleted()
    {
        NavigationManager.NavigateTo("/statementsofwork", false);
    }

    private async Task DeleteSowStory(SowStoryViewModel storyModel)
    {
        await _deleteSowStoryModal!.Show(storyModel);
    }

    /// <summary>
    /// Stories are reloaded after the epic is deleted, because the per-epic story lists and the
    /// selection depend on the remaining epics.
    /// </summary>
    private async Task DeleteSowEpic(SowEpicViewModel epicModel)
    {
        var confirmed = await MessageBox.ConfirmAsync("Delete Epic", $"Are you sure you want to delete epic: \r\n\r\n{epicModel.Title}?");

        if (confirmed)
        {
            var result = await SowService.DeleteSowEpic(epicModel.EpicId);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Epic deleted successfully");
                await LoadSowEpicViewModels(_model!.Id);
                await LoadSowStories(_model!.Id);
                await CalculateSowTotals();
            }
            else
            {
                MessengerService.AddError("Failed to delete epic");
            }
        }
    }

    /// <summary>
    /// Does nothing until the offcanvas component reference has been captured by rendering.
    /// </summary>
    private async Task AddEditComment(string? commentId = null, string? parentCommentId = null)
    {
        if (_sowCommentEditOffcanvas is null)
        {
            return;
        }

        await _sowCommentEditOffcanvas.AddEditAsync(commentId, parentCommentId);
    }

    private async Task DeleteSowComment(string commentId)
    {
        var result = await SowService.DeleteSowComment(commentId);

        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Comment deleted successfully");
            await LoadComments();
        }
        else
        {
            MessengerService.AddError("Failed to delete comment");
        }
    }

    private async Task SowCopied(string sowId)
    {
        NavigationManager.NavigateTo($"/statementsofwork/edit/{sowId}", false);
    }

    private async Task LoadComments()
    {
        _comments = await SowService.GetSowComments(_model!.Id);
    }
    
    private async Task LoadSowEpicSelectors()
    {
        _sowEpics = await SowService.GetSowEpicSelectors(_model!.Id);
    }

    /// <summary>
    /// Save serializes the selected story ids into SelectedStoryIdsJson before sending. For
    /// example, selected stories s1 and s2 give ["s1","s2"]. An empty model Id means create;
    /// otherwise it updates.
    /// </summary>
    private async Task Save()
    {
        //Set the selected story ids
        _model!.SelectedStoryIdsJson = JsonSerializer.Serialize(_selectedSowStories!.Select((x => x.StoryId)).ToList());

        if (string.IsNullOrEmpty(_model!.Id))
        {
            //CREATE
            var response = await SowService.CreateSow(_model);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("SOW created successfully");

                // The create response body is the new id. Assigning it to SowId makes
                // LoadInterface take the existing-SOW branch, although the browser URL is not
                // changed.
                var newModelId = await response.Content.ReadAsStringAsync();
                
                _model = null;
                StateHasChanged();
                SowId = newModelId;
                await LoadInterface();
            }
            else
            {
                MessengerService.AddError("SOW creation failed");
            }
        }
        else
        {
            //UPDATE
            var response = await SowService.UpdateSow(_model);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("SOW updated successfully");
                
                // The update response body is read but not used.
                await response.Content.ReadAsStringAsync();
                
                // Clearing the model and rendering before LoadInterface empties the form while the
                // saved data is fetched again.
                _model = null;
                StateHasChanged();
                await LoadInterface();
            }
            else
            {
                MessengerService.AddError("SOW update failed");
            }
        }
    }

    private async Task Copy()
    {
        await _copyOffcanvas!.AddEditAsync(SowId);
    }

    /// <summary>
    /// Opens the email offcanvas prefilled with the client's ContactEmail. It returns silently when
    /// there is no model or the client lookup returns null.
    /// </summary>
    private async Task SendSOWEmail()
    {
        if (_model is null)
        {
            return;
        }

        var contact = await ClientService.GetClientById(_model.ClientId);

        if (contact is null)
        {
            return;
        }

        await _sowEmailOffcanvas!.AddEditAsync(contact.ContactEmail);
    }

    /// <summary>
    /// Adds four groups to the description toolbar in fixed order: text styles, lists, links and a
    /// custom Manage Snippets button.
    /// </summary>
    private void BuildDescEditorMenu()
    {
        _descEditorTools = new List<IEditorTool>();
        EditorButtonGroup aGroup1 = new(new Bold(), new Italic(), new Underline());
        _descEditorTools.Insert(0, aGroup1);
        
        EditorButtonGroup aGroup2 = new(new OrderedList(), new UnorderedList());
        _descEditorTools.Insert(1, aGroup2);

        EditorButtonGroup aGroup3 = new(new CreateLink(), new Unlink());
        _descEditorTools.Insert(2, aGroup3);

        EditorButtonGroup aGroup4 = new(new ButtonTool
        {
            Title = "Manage Snippets",
            OnClick = AddSnippet(),
            Icon = SvgIcon.ClipboardCode
        });
        _descEditorTools.Insert(3, aGroup4);
    }

    /// <summary>
    /// The callback is created with this component as receiver, so Blazor rerenders the page after
    /// the snippet offcanvas call completes. The offcanvas gets a null first argument and a fixed
    /// id as the second.
    /// </summary>
    private EventCallback<MouseEventArgs> AddSnippet()
    {
        return EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
        {
            await _snippetEditOffcanvas!.AddEditAsync(null, "cdee34b9-fd54-41f3-a48c-365f98c95e3b");
        });
    }

    /// <summary>
    /// Same first three groups as the description toolbar, without the snippet button.
    /// </summary>
    private void BuildNoteEditorMenu()
    {
        _noteEditorTools = new List<IEditorTool>();
        EditorButtonGroup aGroup1 = new(new Bold(), new Italic(), new Underline());
        _noteEditorTools.Insert(0, aGroup1);
        
        EditorButtonGroup aGroup2 = new(new OrderedList(), new UnorderedList());
        _noteEditorTools.Insert(1, aGroup2);

        EditorButtonGroup aGroup3 = new(new CreateLink(), new Unlink());
        _noteEditorTools.Insert(2, aGroup3);
    }

    private TelerikGrid<BillableViewModel>? _billablesGrid;

    /// <summary>
    /// A new epic model carries only the statement of work id, while an existing one is fetched by
    /// epicId. The optional story ids are passed through to the offcanvas.
    /// </summary>
    private async Task AddEditEpic(string? epicId = null, List<string>? storiesInEpic = null)
    {
        SowEpicEditModel viewModel;

        if(epicId is null)
        {
            viewModel = new()
            {
                StatementOfWorkId = _model!.Id
            };            
        }
        else
        {
            viewModel = await SowService.GetSowEpicEditModel(epicId);
        }

        await _sowEpicEditOffcanvas?.ShowAsync(viewModel, storiesInEpic)!;
    }

    private async Task OpenPdfOffcanvas()
    {
        await _sowReviewAndSignOffcanvas?.PreviewPdf()!;
    }

    /// <summary>
    /// Uses the browser's window.open through JS interop to show the PDF route for this model in a
    /// new tab.
    /// </summary>
    private async Task OpenPdfViewer()
    {
        var url = $"/statementsofwork/pdf/{_model!.Id}";
        await JS.InvokeVoidAsync("open", url, "_blank");
    }

    private string? _floatStyle;
    private string _floatClass = null!;

    private int _fileUploadProgressValue;
    private bool _isUploading;
    private TelerikUpload? _upload;
    private List<StatementOfWorkFile>? _addedSowFiles;

    /// <summary>
    /// Inline grid edit that sends only the story id, name, estimated hours and actual hours. On
    /// success the same values are copied into the matching _sowStories entry so the recalculated
    /// totals use them.
    /// </summary>
    private async Task UpdateItem(GridCommandEventArgs args)
    {
        var item = (args.Item as SowStoryViewModel)!; 

        var model = new SowStoryGridUpdateModel
        {
            StoryId = item.StoryId, EstimatedHours = item.EstimatedHours, ActualHours = item.ActualHours, Name = item.Name
        };

        var response = await SowService.UpdateSowStoryHours(model);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            var existingModel = _sowStories?.FirstOrDefault(x => x.StoryId == item.StoryId);

            if (existingModel is not null)
            {
                existingModel.EstimatedHours = item.EstimatedHours;
                existingModel.ActualHours = item.ActualHours;
                existingModel.Name = item.Name;
            }
            
            await CalculateSowTotals();
        }
        else
        {
            MessengerService.AddError("Error updating story");
        }
    }

    /// <summary>
    /// Each epic's grid reports only its own selection, so that epic's previously selected stories
    /// are replaced. For example, if epic E had [a, b] and its grid now reports [b, c], then a and
    /// b are removed and b and c added.
    /// </summary>
    private async Task SelectedStoriesChanged(IEnumerable<SowStoryViewModel> obj, SowEpicViewModel epic)
    {
        var selectedList = obj.ToList();
        
        //Remove existing selected stories that belong to epic
        _selectedSowStories!.RemoveAll(s => s.StatementOfWorkEpicId == epic.EpicId);
        
        //Add Selected stories
        _selectedSowStories.AddRange(selectedList);
        
        await CalculateSowTotals();
        
        StateHasChanged();        
    }

    private SowBillableEditOffcanvas? _editBillableOffcanvas;
    private BillableGridFilterModel _billingGridFilterModel = new();

    /// <summary>
    /// The getter gives an empty string when there is no model or no billing type. The setter
    /// writes to the model and starts CalculateSowTotals without waiting for it to finish.
    /// </summary>
    private string? BillingTypeSelectedId
    {
        get => _model?.BillingTypeId ?? string.Empty;
        set
        {
            _model!.BillingTypeId = value;
            Task.Run(async () => { await CalculateSowTotals(); });
        }
    }
}
