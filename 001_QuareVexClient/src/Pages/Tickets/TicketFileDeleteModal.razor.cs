/*
 * Confirms and deletes a single ticket file by its id. A parent calls Show with the id, which
 * stores it and opens the modal. The Delete button runs DeleteFile, which asks TicketService to
 * delete the file, notifies the parent only on an HTTP 200 response, shows a message either way,
 * and then hides the modal. The markup is built by hand in BuildRenderTree inside a TelerikLayout.
 * The modal reference captured there is the one Show and DeleteFile act on.
 */
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.Tickets;
using QuareVex.Shared.Models.Users;
using System.Net;
using Havit.Blazor.Components.Web;

namespace QuareVex.Client.Pages.Tickets;

[TicketFileDeleteModal.NoPrerenderWebAssemblyRenderMode]
public class TicketFileDeleteModal : ComponentBase
{
    [Inject] private TicketService TicketService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Set by the reference capture during the first render. Until then it is null, so Show can
    /// only open the modal after the component has rendered.
    /// </summary>
    private HxModal _deleteModal = default!;

    [Parameter] public string FileId { get; set; }
    [Parameter] public EventCallback FileDeleted { get; set; }

    /// <summary>
    /// The id is stored before the modal opens, so the Delete button acts on this exact file.
    /// </summary>
    public async Task Show(string fileId)
    {
        FileId = fileId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        // A null id makes no call and also skips the hide step at the end, so the modal stays
        // open.
        if (FileId == null) return;

        var result = await TicketService.DeleteTicketFile(FileId);
        // Only exactly 200 counts as success. For example, a 204 No Content response goes to the
        // error branch.
        if (result.StatusCode == HttpStatusCode.OK)
        {
            // The parent callback is awaited before the message is shown, so the parent finishes
            // its reaction, such as reloading files, first.
            await FileDeleted.InvokeAsync();
            MessengerService.AddInformation("File deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting file. Please try again or contact support.");
        }

        // The modal is hidden after both success and failure, so a retry means opening it again.
        await _deleteModal.HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match frames between renders.
        // Each call site must keep its own constant number.
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
            layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            // With a static backdrop, Escape disabled and no close button, the user can close the
            // modal only through the Cancel or Delete buttons.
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
                // Cancel only hides the modal. FileId keeps its value until the next Show replaces
                // it.
                bodyBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.AddMarkupContent(20, "\r\n                        ");

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, "Text", "Delete");
                bodyBuilder.AddComponentParameter(23, "Color", (ThemeColor?)ThemeColor.Danger);
                // Because DeleteFile returns a Task, the callback awaits it and re-renders this
                // component when it finishes.
                bodyBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteFile));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // Stores the rendered HxModal instance so code outside the render tree can open and
            // close it.
            layoutBuilder.AddComponentReferenceCapture(25, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Same render mode as the ticket editor: interactive WebAssembly with prerendering turned off.
    /// </summary>
    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
