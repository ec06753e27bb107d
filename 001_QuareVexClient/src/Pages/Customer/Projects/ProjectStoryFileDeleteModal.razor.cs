/*
 * A confirmation dialog for deleting one project story file, run interactively in WebAssembly with
 * prerendering off. A parent calls Show with a file id, which stores the id and opens the modal.
 * The Delete button runs DeleteFile, which calls the customer project service and reports the
 * result through the messenger. It raises FileDeleted only on an OK status and hides the modal
 * either way. The modal reference is captured during rendering, so Show and DeleteFile depend on a
 * completed first render.
 */
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services;

namespace QuareVex.Client.Pages.Customer.Projects;

[ProjectStoryFileDeleteModal.WebAssemblyRenderMode]
public class ProjectStoryFileDeleteModal : ComponentBase
{
    #region Properties & Fields
    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; }
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it stays null until the first render.
    /// </summary>
    private HxModal _deleteModal;
    #endregion
    #region Methods

    [Parameter]
    public string FileId { get; set; }

    [Parameter]
    public EventCallback FileDeleted { get; set; }

    public async Task Show(string fileId)
    {
        // This overwrites any FileId the parent supplied as a parameter.
        FileId = fileId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        // With no id, nothing is deleted and the modal is not hidden.
        if (FileId == null)
        {
            return;
        }

        var response = await CustomerProjectService.DeleteProjectStoryFile(FileId);
        // Only an exact 200 counts as success; any other status, such as 204, takes the error
        // branch.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The parent's callback is awaited before the success message is added.
            await FileDeleted.InvokeAsync();
            MessengerService.AddInformation("File deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting file. Please try again or contact support.");
        }
        // Runs after both branches, so the dialog closes whether or not the delete succeeded.
        await _deleteModal.HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can diff by position; they must stay
        // unique and unchanged between renders.
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
            // Escape, backdrop clicks and the close button are all disabled, so only Cancel or
            // Delete dismisses the modal.
            layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            layoutBuilder.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            layoutBuilder.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Regular);
            layoutBuilder.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
            layoutBuilder.AddAttribute(8, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">\r\n                    Are you sure you wish to delete this file?\r\n                </p></div></div>\r\n        ");
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.OpenElement(12, "div");
                bodyBuilder.AddAttribute(13, "class", "col-md");
                bodyBuilder.OpenElement(14, "div");
                bodyBuilder.AddAttribute(15, "class", "d-grid gap-2");

                bodyBuilder.OpenComponent<HxButton>(16);
                bodyBuilder.AddComponentParameter(17, "Text", "Cancel");
                bodyBuilder.AddComponentParameter(18, "Color", (ThemeColor?)ThemeColor.Secondary);
                // Cancel only hides the modal; FileId keeps its last value.
                bodyBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.AddMarkupContent(20, "\r\n                    ");

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, "Text", "Delete");
                bodyBuilder.AddComponentParameter(23, "Color", (ThemeColor?)ThemeColor.Danger);
                bodyBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteFile));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // Captures the rendered HxModal instance used by Show, DeleteFile and Cancel.
            layoutBuilder.AddComponentReferenceCapture(25, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion

    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
