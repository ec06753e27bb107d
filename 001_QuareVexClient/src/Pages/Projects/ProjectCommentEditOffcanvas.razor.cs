/*
 * Drives an offcanvas form for creating or editing a project comment, optionally as a reply to a
 * parent comment. A caller opens it through AddEditAsync, which shows the panel and then loads or
 * builds the edit model. Save sends that model to the project service, creating or updating
 * depending on whether the model carries a comment id. On an OK response it notifies the parent
 * through OnSave and hides the panel.
 */
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Client.Pages.Projects
{
    public partial class ProjectCommentEditOffcanvas
    {
        private HxOffcanvas _offcanvas;

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private ProjectService ProjectService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        [Parameter]
        public string ProjectId { get; set; }

        [Parameter]
        public EventCallback OnSave { get; set; }

        private ProjectCommentEditModel _model = null;

        private bool IsNew;
        private string Title => IsNew ? "New Comment" : "Edit Comment";

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        public async Task AddEditAsync(string commentId = null, string parentCommentId = null)
        {
            // Cleared before showing, so the panel does not keep the previous comment's model
            // while the new one loads.
            _model = null;
            await _offcanvas.ShowAsync();
            await LoadDataAsync(commentId, parentCommentId);
        }

        protected async Task LoadDataAsync(string commentId = null, string parentCommentId = null)
        {
            IsNew = commentId == null;

            // When the service returns null for an existing id, the result falls back to a blank
            // model tied to this project and parent. IsNew still stays false in that case.
            _model = commentId != null
                ? await ProjectService.GetProjectCommentEditModelById(commentId) ?? new ProjectCommentEditModel
                {
                    ProjectId = ProjectId,
                    ParentCommentId = parentCommentId
                }
                : new ProjectCommentEditModel { ProjectId = ProjectId, ParentCommentId = parentCommentId };

            StateHasChanged();
        }

        public async Task Save()
        {
            // Does nothing when no model is loaded, e.g. before AddEditAsync is called or while
            // loading.
            if (_model == null) return;

            // A null CommentId means a new comment, so Create is used; otherwise Update.
            var response = _model.CommentId == null
                ? await ProjectService.CreateProjectComment(_model)
                : await ProjectService.UpdateProjectComment(_model);

            // Only status 200 counts as success; any other code shows the failure message and
            // leaves the panel open.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Comment successfully saved");
                await OnSave.InvokeAsync();
                await _offcanvas?.HideAsync();
            }
            else
            {
                MessengerService.AddInformation("Failed to create comment");
            }
        }
    }
}
