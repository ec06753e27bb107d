/*
 * Edits one project note, loading an existing note by NoteId or starting a blank model tied to
 * ProjectId, and saving it through the project service. Save creates the note while NoteId is null
 * and updates it afterwards. After a successful create returns an Id, Save adopts that Id, reloads
 * the edit model and starts the ten-second autosave timer. The timer's Elapsed handler calls
 * HandleTimer, which saves only once the model has an Id. Manual saves report through the
 * messenger, and autosaves report through an inline status message.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Projects;
using System.Net.Http.Json;
using System.Web;
using QuareVex.Shared.Enums;
using Task = System.Threading.Tasks.Task;
using System.Net;
using System.Timers;

namespace QuareVex.Client.Pages.Projects
{
    partial class ProjectNoteEditor
    {
        [Inject] private UserService UserService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; }

        [Parameter]
        public string NoteId { get; set; }

        [Parameter]
        public string ProjectId { get; set; }

        /// <summary>
        /// A timer built with only an interval stays stopped until Start and then fires every 10000
        /// ms, repeating until stopped.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(10000);
        private ProjectNoteEditModel _noteModel;
        private string _saveMessage;
        private string _saveMessageClass = "small text-success";

        protected override async Task OnInitializedAsync()
        {

            // NoteId wins when both parameters are set; with neither, _noteModel stays null and
            // Save returns without calling the service.
            if (NoteId != null)
            {
                _noteModel = await ProjectService.GetProjectNoteEditModelById(NoteId);
                await SetupTimer();
            }
            else if (ProjectId != null)
            {
                _noteModel = new ProjectNoteEditModel()
                {
                    ProjectId = ProjectId
                };
            }
        }

        private async Task SetupTimer()
        {
            // Stopping before Start makes the next tick come a full interval after setup rather
            // than partway through a running interval.
            _timer.Stop();

            // set up timer to automatically save the note every 10 seconds
            _timer.Elapsed += async (object sender, ElapsedEventArgs e) =>
            {
                try
                {
                    await HandleTimer();
                }
                catch (Exception)
                {
                    _saveMessageClass = "small text-danger";
                    _saveMessage = $"Error auto saving at {DateTime.Now:T}";
                    await InvokeAsync(StateHasChanged);
                }
            };

            // start the timer
            _timer.Start();
        }

        private async Task HandleTimer()
        {
            // Only a loaded or already-created note has an Id, so autosave never creates a note.
            if (_noteModel?.Id != null)
                await Save(true);
        }

        private async Task Save(bool autoSave)
        {
            if (_noteModel == null)
                return;

            HttpResponseMessage result;
            if (NoteId == null)
                result = await ProjectService.CreateProjectNote(_noteModel);
            else
                result = await ProjectService.UpdateProjectNote(_noteModel);

            // The body is read only for a successful create; only a
            // non-null note with an Id switches the page from create to update.
            ProjectNote projectNote = null;
            if (NoteId == null && result.IsSuccessStatusCode)
                projectNote = await result.Content.ReadFromJsonAsync<ProjectNote>();

            if (NoteId == null && projectNote?.Id != null)
            {
                // From here NoteId is set, so later manual and timer saves go to
                // UpdateProjectNote.
                NoteId = projectNote.Id;
                _noteModel = await ProjectService.GetProjectNoteEditModelById(NoteId);
                await SetupTimer();
            }

            // Only status 200 takes the success branch; any other code, including other 2xx codes,
            // shows the error text.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                // A manual save shows a messenger notice, while an autosave only updates the small
                // status line and its colour class.
                if (!autoSave)
                {
                    MessengerService.AddInformation("Note saved successfully");
                }
                else
                {
                    _saveMessageClass = "small text-success";
                    _saveMessage = $"Last auto save at {DateTime.Now:T}";
                    StateHasChanged();
                }
            }
            else
            {
                if (!autoSave)
                {
                    MessengerService.AddError("Error saving note");
                }
                else
                {
                    _saveMessageClass = "small text-danger";
                    _saveMessage = $"Error auto saving at {DateTime.Now:T}";
                    StateHasChanged();
                }
            }
        }


        private async Task StartAutosaveTimer()
        {

        }
    }
}
