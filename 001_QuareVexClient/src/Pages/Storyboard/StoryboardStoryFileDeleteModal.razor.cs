/*
 * Shows a confirmation dialog that deletes one storyboard story file through ProjectService. The
 * caller passes the file id to Show, which stores it in FileId and opens the modal. The Delete
 * button runs DeleteFile, which sends the request and awaits FileDeleted after a 200 response. It
 * then posts a success or error message and hides the modal. The modal sits inside TelerikLayout
 * and is reached through _deleteModal, which the render tree captures, so the component must have
 * rendered before Show is called.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using System.Net;
using Telerik.Blazor.Components;
using static Microsoft.AspNetCore.Components.Routing.FocusOnNavigate;

namespace QuareVex.Client.Pages.Storyboard
{
    [StoryboardStoryFileDeleteModal.WebAssemblyNoPrerenderAttribute]
    public class StoryboardStoryFileDeleteModal : ComponentBase
    {
        // Services
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        // Parameters
        [Parameter] public string? FileId { get; set; }
        [Parameter] public EventCallback FileDeleted { get; set; }

        // Setup local variables
        private HxModal _deleteModal { get; set; }

        /// <summary>
        /// Overwrites FileId with the given id, so each call targets a new file, and then opens the
        /// dialog.
        /// </summary>
        public async Task Show(string fileId)
        {
            FileId = fileId;
            await _deleteModal.ShowAsync();
        }

        public async Task DeleteFile()
        {
            // With no id, the method returns before the service call, and the dialog stays open
            // because HideAsync is not reached.
            if (FileId == null)
            {
                return;
            }

            var response = await ProjectService.DeleteProjectStoryFile(FileId);
            // Treats only 200 OK as success; for example, a 500 response shows the error message
            // and does not raise FileDeleted.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Awaits the parent's handler first, so the parent is notified before the
                // confirmation message appears.
                await FileDeleted.InvokeAsync();
                MessengerService.AddInformation("File deleted successfully");
            }
            else
            {
                MessengerService.AddInformation("Error deleting file. Please try again or contact support.");
            }
            // Runs on both branches, so the dialog closes whether or not the delete worked.
            await _deleteModal.HideAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The modal is rendered inside TelerikLayout by passing BuildModal as its
            // ChildContent.
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildModal);
            builder.CloseComponent();
        }

        private void BuildModal(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxModal>(0);
            builder.AddComponentParameter(1, "Centered", (bool?)true);
            // The dialog ignores Escape and clicks on the static backdrop and shows no close
            // button, so only Cancel or Delete dismiss it.
            builder.AddComponentParameter(2, "CloseOnEscape", (bool?)false);
            builder.AddComponentParameter(3, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            builder.AddComponentParameter(4, "Size", (ModalSize?)ModalSize.Regular);
            builder.AddComponentParameter(5, "ShowCloseButton", (bool?)false);
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)BuildBody);
            // Captures the HxModal instance into _deleteModal; Show, DeleteFile and Cancel all
            // call through it.
            builder.AddComponentReferenceCapture(7, component => _deleteModal = (HxModal)component);
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">Are you sure you wish to delete this file?</p></div></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-grid gap-2");

            builder.OpenComponent<HxButton>(7);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Color", (ThemeColor?)ThemeColor.Secondary);
            // Cancel hides the dialog without clearing FileId, so the next Show replaces the stale
            // id.
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
            builder.CloseComponent();

            // A whitespace node between the buttons, which the d-grid gap-2 container lays out as
            // stacked full-width rows.
            builder.AddMarkupContent(11, "\n");

            builder.OpenComponent<HxButton>(12);
            builder.AddComponentParameter(13, "Text", "Delete");
            builder.AddComponentParameter(14, "Color", (ThemeColor?)ThemeColor.Danger);
            // DeleteFile is wrapped in Func<Task> so the click awaits the whole delete, including
            // the hide, before re-rendering this component.
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DeleteFile)));
            builder.CloseComponent();

            // Closes the three divs opened above: d-grid, then col-md, then row.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// This nested attribute is applied to the component above; the false argument disables
        /// prerendering for interactive WebAssembly rendering.
        /// </summary>
        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
