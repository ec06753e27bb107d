/*
 * Shows a confirmation dialog for deleting one project story file. A parent calls Show with the
 * file id, which stores the id and opens the modal. The Delete button then runs DeleteFile, which
 * asks ProjectService to remove the file and invokes FileDeleted only on a 200 OK response. It
 * posts a message on either outcome and then closes the modal. The markup is built by hand in
 * BuildRenderTree, whose reference capture supplies the HxModal that Show and DeleteFile open and
 * close.
 */
using System.Security.Claims;
using System.Timers;
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Layouts;
using QuareVex.Shared;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// The nested attribute class at the end makes this component render interactively in WebAssembly
/// with prerendering turned off.
/// </summary>
[ProjectStoryFileDeleteModal.InteractiveWebAssemblyNoPrerender]
public class ProjectStoryFileDeleteModal : ComponentBase
{
    #region Inject Variables
    [Inject] private ProjectService ProjectService { get; set; } = default!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = default!;
    [Inject] private StateContainer StateContainer { get; set; } = default!;
    [Inject] private IAuthorizationService AuthService { get; set; } = default!;
    #endregion

    #region Properties
    [Parameter] public string? FileId { get; set; }
    [Parameter] public EventCallback FileDeleted { get; set; }
    #endregion

    #region Variables
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it is null until the first render;
    /// calling Show or DeleteFile before then would throw.
    /// </summary>
    private HxModal _deleteModal = default!;
    #endregion

    #region Public / Protected Methods
    public async Task Show(string fileId)
    {
        // The id is kept so that DeleteFile, run later from the Delete button, knows which file to
        // remove.
        FileId = fileId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        // Without an id there is nothing to delete, and the method returns early without posting a
        // message or hiding the modal.
        if (FileId is null)
            return;

        var result = await ProjectService.DeleteProjectStoryFile(FileId);

        // Only an exact 200 counts as success; 204 or any other status falls through to the error
        // message.
        if (result.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // The parent callback is awaited before the message is posted and before the modal is
            // hidden.
            await FileDeleted.InvokeAsync();
            MessengerService.AddInformation("File deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting file. Please try again or contact support.");
        }

        // Reached on both outcomes, so the dialog closes whether or not the delete succeeded.
        await _deleteModal.HideAsync();
    }
    #endregion

    #region Rendering
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
            // With Escape disabled, a static backdrop and no close button, the dialog closes only
            // through Cancel or at the end of DeleteFile.
            layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            layoutBuilder.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            layoutBuilder.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Regular);
            layoutBuilder.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
            layoutBuilder.AddAttribute(8, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">\r\n                        Are you sure you wish to delete this file?\r\n                    </p></div></div>\r\n            ");
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.OpenElement(12, "div");
                bodyBuilder.AddAttribute(13, "class", "col-md");
                bodyBuilder.OpenElement(14, "div");
                bodyBuilder.AddAttribute(15, "class", "d-grid gap-2");

                bodyBuilder.OpenComponent<HxButton>(16);
                bodyBuilder.AddComponentParameter(17, "Text", "Cancel");
                bodyBuilder.AddComponentParameter(18, "Color", (ThemeColor?)ThemeColor.Secondary);
                // Cancel only hides the modal and leaves FileId set until the next Show.
                bodyBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.AddMarkupContent(20, "\r\n                        ");

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, "Text", "Delete");
                bodyBuilder.AddComponentParameter(23, "Color", (ThemeColor?)ThemeColor.Danger);
                bodyBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DeleteFile)));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // Captures the rendered modal into _deleteModal, which links the markup to Show and
            // DeleteFile.
            layoutBuilder.AddComponentReferenceCapture(25, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion

    #region Render Mode
    private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
    #endregion
}
