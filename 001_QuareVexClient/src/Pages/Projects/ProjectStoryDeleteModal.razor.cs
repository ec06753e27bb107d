/*
 * Asks the user to confirm deleting a project story in a centred modal, and deletes it through the
 * project API when they confirm. A parent calls Show with the story id, which stores it in StoryId
 * and opens the modal. The Delete button runs DeleteStory, which calls the API and raises
 * StoryDeleted only on a 200 reply. It posts a messenger notice for either outcome and then hides
 * the modal. The modal instance is captured during rendering, so Show works only after this
 * component has rendered once.
 */
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;

namespace QuareVex.Client.Pages.Projects;
[ProjectStoryDeleteModal.__PrivateComponentRenderModeAttribute]
public class ProjectStoryDeleteModal : ComponentBase
{
    /// <summary>
    /// Null until the reference capture in BuildRenderTree runs on first render.
    /// </summary>
    private HxModal _deleteModal;

    [Parameter]
    public string? StoryId { get; set; }

    [Parameter]
    public EventCallback StoryDeleted { get; set; }

    public async Task Show(string storyId)
    {
        // Held here for DeleteStory to read after the click; a parent that also binds StoryId
        // overwrites it on its next render.
        StoryId = storyId;

        await _deleteModal.ShowAsync();
    }

    public async Task DeleteStory()
    {
        // This early return skips HideAsync, so the dialog stays open.
        if (StoryId == null)
            return;

        var response = await ProjectService.DeleteStory(StoryId);

        // Any status other than 200, such as 202 Accepted, is reported as an error and
        // StoryDeleted is not raised.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Awaited first, so the parent's handler finishes before the notice appears and the
            // modal hides.
            await StoryDeleted.InvokeAsync();

            MessengerService.AddInformation("Story deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting story. Please try again or contact support.");
        }

        // Runs on both branches, so the dialog closes whatever the outcome.
        await _deleteModal.HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
            // Together with the static backdrop and the hidden close button, this leaves Cancel
            // and Delete as the user's ways out.
            layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            layoutBuilder.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            // Regular width leaves room for the picture column beside the question.
            layoutBuilder.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Regular);
            layoutBuilder.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
            layoutBuilder.AddAttribute(8, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                // Static markup splits the row into a 4-column picture cell and an 8-column
                // question cell, which fill the 12-column Bootstrap grid.
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md-4\" style=\"padding: 12px;\"><img src=\"/images/ponch.png\" alt=\"Are you sure?\"></div><div class=\"col-md-8\"><div class=\"row\"><div class=\"col-md\" style=\"text-align: center; margin-top: 40px;\"><p style=\"font-size: 1.2em;\">Are you sure you wish to delete this story?</p></div></div></div></div>");

                // The second row holds two equal col-md cells, so Cancel and Delete sit side by
                // side on medium and wider screens and stack on narrower ones.
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.AddAttribute(12, "style", "margin-top: 20px;");

                bodyBuilder.OpenElement(13, "div");
                bodyBuilder.AddAttribute(14, "class", "col-md");
                // Each button gets its own d-grid wrapper so it stretches to the full width of its
                // column.
                bodyBuilder.OpenElement(15, "div");
                bodyBuilder.AddAttribute(16, "class", "d-grid gap-2");
                bodyBuilder.OpenComponent<HxButton>(17);
                bodyBuilder.AddComponentParameter(18, "Text", "Cancel");
                bodyBuilder.AddComponentParameter(19, "Color", (ThemeColor?)ThemeColor.Secondary);
                bodyBuilder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                bodyBuilder.CloseComponent();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();

                bodyBuilder.OpenElement(22, "div");
                bodyBuilder.AddAttribute(23, "class", "col-md");
                bodyBuilder.OpenElement(24, "div");
                bodyBuilder.AddAttribute(25, "class", "d-grid gap-2");
                bodyBuilder.OpenComponent<HxButton>(26);
                bodyBuilder.AddComponentParameter(27, "Text", "Delete");
                bodyBuilder.AddComponentParameter(28, "Color", (ThemeColor?)ThemeColor.Danger);
                // Sequence numbers must stay fixed literals for Blazor's diffing; keep them unique
                // when adding elements.
                bodyBuilder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteStory));
                bodyBuilder.CloseComponent();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();

                bodyBuilder.CloseElement();
            }));
            // Stores the rendered modal that Show, Cancel and DeleteStory call.
            layoutBuilder.AddComponentReferenceCapture(30, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Runs the component interactively in WebAssembly with prerendering off, so the modal
    /// reference exists only in the browser.
    /// </summary>
    private sealed class __PrivateComponentRenderModeAttribute : RenderModeAttribute
    {
        private static IComponentRenderMode ModeImpl => new InteractiveWebAssemblyRenderMode(prerender: false);

        public override IComponentRenderMode Mode
        {
            get
            {
                return ModeImpl;
            }
        }
    }
}
