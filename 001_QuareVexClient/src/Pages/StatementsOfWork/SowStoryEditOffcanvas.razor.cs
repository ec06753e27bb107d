/*
 * Edits a statement-of-work story in an offcanvas panel. AddEditAsync opens the panel, then loads
 * the project's epic choices and either the stored story or a blank one seeded from the SowId,
 * ProjectId and ClientId parameters. Save writes the story and, when the model asks for it, copies
 * it into a linked project story. It then writes the story a second time so that it stores the
 * project story's id. After a successful save or delete, the panel hides and OnSave is raised with
 * the story id.
 */
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.StatementsOfWork;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    public partial class SowStoryEditOffcanvas : ComponentBase
    {
        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private ProjectService ProjectService { get; set; }
        
        [Inject]
        private SowService SowService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }
        
        [Inject]
        private IAuthorizationService AuthService { get; set; }
        
        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; }
        
        [Parameter]
        public string SowId { get; set; }
        
        [Parameter]
        public string ProjectId { get; set; }
        
        [Parameter]
        public string ClientId { get; set; }
        
        [Parameter]
        public EventCallback<string> OnSave { get; set; }

        private HxOffcanvas _offcanvas;
        /// <summary>
        /// Stays null from the moment the panel opens until loading finishes, and Save returns
        /// without doing anything while it is null.
        /// </summary>
        private SowStoryEditModel _storyModel;
        private IEnumerable<DropdownItem> _projectEpics;
        /// <summary>
        /// Set only from whether a storyId was passed to LoadDataAsync, and used only to pick the
        /// Title.
        /// </summary>
        private bool IsNew;
        private EditContext EditContext { get; set; }
        private string Title => IsNew ? "New Story" : "Edit Story";
        private List<string> _additionalErrors = new List<string>();
        
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        public async Task AddEditAsync(string storyId = null, string epicId = null)
        {
            // Cleared before the panel opens, so the previous story is neither shown nor saved
            // while the new data loads.
            _storyModel = null;
            
            // The panel is shown before the awaited loads, so it opens at once and the form fills
            // in when LoadDataAsync re-renders.
            await _offcanvas.ShowAsync();
            await LoadDataAsync(storyId, epicId);
        }
        
        private async Task LoadProjectEpics()
        {
            _projectEpics = await ProjectService.GetProjectEpicSelectors(ProjectId, null);
        }
        
        protected async Task LoadDataAsync(string storyId = null, string epicId = null)
        {
            IsNew = storyId == null;
            
            await LoadProjectEpics();
            
            // If a storyId is given but the service returns null, the same blank model a new story
            // would get is used instead, including the passed epicId.
            _storyModel = storyId == null ? new SowStoryEditModel { StatementOfWorkId = SowId, StatementOfWorkEpicId = epicId, ProjectId = ProjectId, ClientId = ClientId } : await SowService.GetSowStoryEditModel(storyId) ?? new SowStoryEditModel
            {
                StatementOfWorkId = SowId,
                StatementOfWorkEpicId = epicId,
                ProjectId = ProjectId,
                ClientId = ClientId
            };
            
            // A fresh EditContext is made per load, so field and validation state from the story
            // shown before does not carry over.
            EditContext = new EditContext(_storyModel);
            
            StateHasChanged();
        }
        
        public async Task Save()
        {
            if (_storyModel == null)
                return;
            
            // A null StoryId means create and anything else means update. On OK the response body
            // is taken as the story id in both cases.
            var httpResult = _storyModel.StoryId == null ? await SowService.CreateSowStory(_storyModel) : await SowService.UpdateSowStory(_storyModel);
            
            if (httpResult.StatusCode == HttpStatusCode.OK)
            {
                _storyModel.StoryId = await httpResult.Content.ReadAsStringAsync();
                
                // save to project epic too
                if (_storyModel.SaveProjectStory)
                {
                    ProjectStoryEditModel projectStory;
                    
                    // No linked project story yet, so one is built from the story, with a fixed
                    // status id. Both hours are copied here even when MoveHoursToProjectStory is
                    // false.
                    if (_storyModel.ProjectStoryId == null) // create new
                    {
                        projectStory = new ProjectStoryEditModel()
                        {
                            ClientId = _storyModel.ClientId,
                            ProjectId = _storyModel.ProjectId,
                            StatusId = "be850e74-3993-4922-b0cc-818481aa80f8", // default status
                            IsActive = true,
                            
                            Description = _storyModel.Description,
                            Name = _storyModel.Name,
                            EpicId = _storyModel.ProjectEpicId,
                            EstimatedHours = _storyModel.EstimatedHours,
                            ActualHours = _storyModel.ActualHours
                        };    
                    }
                    else // edit existing
                    {
                        // If the lookup returns null, Save stops with no message and the panel
                        // stays open, although the story itself is already saved.
                        projectStory = await ProjectService.GetStoryEditModelById(_storyModel.ProjectStoryId);

                        if (projectStory == null)
                            return;
                        
                        projectStory.Description = _storyModel.Description;
                        projectStory.Name = _storyModel.Name;
                        projectStory.EpicId = _storyModel.ProjectEpicId;
                    }
                    
                    // Hours are copied only when this flag is set; otherwise an existing project
                    // story keeps its own hours.
                    if (_storyModel.MoveHoursToProjectStory)
                    {
                        projectStory.EstimatedHours = _storyModel.EstimatedHours;
                        projectStory.ActualHours = _storyModel.ActualHours;
                    }

                    // Create or update is chosen by the project story model's EpicStoryId, not by
                    // ProjectStoryId. A model built above never sets EpicStoryId, so it is always
                    // created.
                    if (projectStory.EpicStoryId == null)
                    {
                        httpResult = await ProjectService.CreateProjectEpicStory(projectStory);
                    }
                    else
                    {
                        httpResult = await ProjectService.UpdateProjectStory(projectStory);
                    }

                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        // The response body is taken as the project story id and written back
                        // through a second story update, so the link is stored.
                        _storyModel.ProjectStoryId = await httpResult.Content.ReadAsStringAsync();

                        // If this second update fails, an error is shown and the panel stays open.
                        httpResult = await SowService.UpdateSowStory(_storyModel);

                        if (httpResult.StatusCode != HttpStatusCode.OK)
                        {
                            MessengerService.AddError("Failed to save project story");
                            return;
                        }
                    }
                    else
                    {
                        MessengerService.AddError("Failed to save project story");
                        return;
                    }
                }
                
                MessengerService.AddInformation("Story successfully saved");
                
                await _offcanvas.HideAsync();
                await OnSave.InvokeAsync(_storyModel.StoryId);
            }
            else
            {
                // When the first save is not OK, the panel closes and OnSave is not raised, so the
                // parent does not refresh.
                MessengerService.AddInformation("Failed to create story");
                await _offcanvas.HideAsync();
            }
        }

        private async Task SaveAndClose()
        {
            if (EditContext == null)
                return;
            
            // Save runs only when the model passes the EditContext validation. An invalid form
            // leaves the panel open with its messages.
            var isValid = EditContext.Validate();
            
            if (isValid)
            {
                await Save();
            }
        }

        private async Task DeleteSowStory()
        {
            var storyName = _storyModel.Name;
            
            // Nothing is deleted unless the user confirms. On OK the panel hides and OnSave is
            // raised with the deleted story's id; on any other status an error is shown and the
            // panel stays open.
            var result = await MessageBox.ConfirmAsync("Delete Story", $"Are you sure you want to delete story {storyName}?");

            if (result)
            {
                var httpResult = await SowService.DeleteSowStory(_storyModel.StoryId);

                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    await _offcanvas.HideAsync();
                    await OnSave.InvokeAsync(_storyModel.StoryId);
                }
                else
                {
                    MessengerService.AddError("Failed to delete story");
                }
            }
        }
    }
}
