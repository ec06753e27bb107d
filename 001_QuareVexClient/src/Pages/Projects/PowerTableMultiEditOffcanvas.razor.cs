/*
 * Code-behind for an offcanvas panel that applies one set of changes to several stories at once. A
 * parent calls AddEditAsync with the chosen story ids; it resets the panel, builds a fresh edit
 * model, loads the epic, sprint and status dropdowns in parallel, then opens the panel. Save posts
 * the model through ProjectService. On success it closes the panel, notifies the parent through
 * StoriesEdited and shows a message. On failure it lists the server's validation messages in
 * _additionalErrors.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using System.Net;
using System.Net.Http.Json;

namespace QuareVex.Client.Pages.Projects
{
    public partial class PowerTableMultiEditOffcanvas
    {
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private StoryboardService StoryboardService { get; set; }
        [Inject] private SprintService SprintService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }
        [Parameter] public EventCallback StoriesEdited { get; set; }

        private ProjectPowerTableMultiEditModel _editModel;
        private HxOffcanvas _offcanvas = default!;
        private string? Title = "Edit Multiple Stories";
        private List<string> _additionalErrors = new List<string>();
        private bool IsNew;

        public async Task AddEditAsync(List<string> storyIds, string projectId)
        {
            // Clearing here drops messages left from an earlier failed save, since Save itself
            // only appends to this list.
            _additionalErrors.Clear();
            _editModel = null;
            await LoadDataAsync(storyIds, projectId);
            // The panel opens only after the model and all three dropdowns have loaded.
            await _offcanvas.ShowAsync();
        }

        protected async Task LoadDataAsync(List<string> storyIds, string projectId)
        {
            // Only the story ids are filled in; every other field starts at its default until the
            // user sets it.
            _editModel = new ProjectPowerTableMultiEditModel
            {
                StoryIds = storyIds
            };

            await LoadSelectors(projectId);
            // This method is not a lifecycle event, so an explicit re-render is needed for the new
            // model and dropdowns to appear.
            StateHasChanged();
        }

        #region Selectors
        
        private IEnumerable<DropdownItem> _epicDropdownItems;
        private IEnumerable<DropdownItem> _statusDropdownItems;
        private IEnumerable<DropdownItem> _sprintDropdownItems;

        private async Task LoadSelectors(string projectId)
        {
            // The three loads run together and each writes only its own field, so finish order
            // does not matter.
            await Task.WhenAll(LoadEpicDropdown(projectId), LoadSprintDropdown(), LoadStatusDropdown());
        }
        
        private async Task LoadEpicDropdown(string projectId)
        {
            _epicDropdownItems = (await ProjectService.GetProjectEpicSelectors(projectId, null));
        }

        private async Task LoadSprintDropdown()
        {
            _sprintDropdownItems = await SprintService.GetOpenSprintSelectors(null, 0);
        }

        private async Task LoadStatusDropdown()
        {
            _statusDropdownItems = await StoryboardService.GetStoryStatusSelectors();
        }

        #endregion

        private async Task Save()
        {
            // Save is a no-op until AddEditAsync has built a model.
            if (_editModel == null) return;

            Task<HttpResponseMessage> response = ProjectService.UpdateMultipleStories(_editModel);

            HttpResponseMessage message = await response;

            // Only status 200 counts as success; any other code, including other 2xx codes, takes
            // the error path.
            if (message.StatusCode == HttpStatusCode.OK)
            {
                await _offcanvas.HideAsync();
                await StoriesEdited.InvokeAsync();
                MessengerService.AddInformation("Stories updated successfully");
            }
            else
            {
                Dictionary<string, List<string>>? errors = null;
                try
                {
                    // The body is read as field name to message list; a body that is not valid
                    // JSON shows one generic error, while a JSON null leaves errors null and shows
                    // nothing.
                    errors = await message.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                }
                catch (Exception)
                {
                    MessengerService.AddError("Unable to update stories");
                }
                if (errors != null)
                {
                    foreach (var error in errors)
                    {
                        // Keys are discarded and all messages are flattened into one list.
                        _additionalErrors.AddRange(error.Value);
                    }
                }
            }
        }
    }
}
