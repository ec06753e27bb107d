/*
 * Renders one project story as a card whose left border takes the story's own color, with pencil
 * and trash icons that raise the parent's edit and delete callbacks. The render tree is built by
 * hand: first a style block scoped by a class name made from the story id, then an HxCard holding
 * the name, the icons and a created-by line. Nothing renders while StoryModel is null.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Models.Customers.Projects;

namespace QuareVex.Client.Components.Customers.Projects;

[CustomerProjectStoryComponent.WebAssemblyNoPrerenderAttribute]
public partial class CustomerProjectStoryComponent : ComponentBase
{
    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    [Parameter]
    public CustomerProjectStoryViewModel StoryModel { get; set; }
    
    [Parameter]
    public EventCallback OnEditClick { get; set; }
    
    [Parameter]
    public EventCallback<string> OnDeleteClick { get; set; }

    /// <summary>
    /// Sends the story id to the parent only when it is non-null, so clicking the trash icon on a
    /// story without an id does nothing; the removal itself is left to whoever handles
    /// OnDeleteClick.
    /// </summary>
    private async Task DeleteStory()
    {
        if (StoryModel.StoryId != null)
        {
            await OnDeleteClick.InvokeAsync(StoryModel.StoryId);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (StoryModel != null)
        {
            // Sequence numbers are fixed literals so Blazor's diff can match nodes across renders;
            // keep them constant and ordered when editing.
            __builder.OpenElement(0, "style");
            // For id "42" the rule targets .story-component-42, the same class the card gets
            // below, so each card shows its own border color even with many on one page.
            __builder.AddContent(1, ".story-component-" + StoryModel.StoryId);
            __builder.AddMarkupContent(2, " {\r\n            border-left: solid 4px;\r\n            border-left-color: ");
            // A null color gives "border-left-color: ;", which the browser drops as invalid, so
            // the default border color applies.
            __builder.AddContent(3, StoryModel.BorderColor ?? "");
            __builder.AddMarkupContent(4, ";\r\n            box-shadow: rgba(99, 99, 99, 0.2) 0px 2px 8px 0px;\r\n            margin-top: 5px;\r\n        }\r\n    ");
            __builder.CloseElement();

            __builder.OpenComponent<HxCard>(5);
            __builder.AddComponentParameter(6, "CssClass", "bg-body-secondary story-component-" + StoryModel.StoryId);
            __builder.AddAttribute(7, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenElement(8, "div");
                body.AddAttribute(9, "class", "d-flex w-100 justify-content-between");
                body.OpenElement(10, "span");
                body.AddAttribute(11, "style", "overflow: hidden; text-overflow: ellipsis; white-space: nowrap;");
                body.AddContent(12, StoryModel.Name);
                body.CloseElement();
                body.AddMarkupContent(13, "\r\n                ");
                body.OpenElement(14, "div");

                body.OpenComponent<HxIcon>(15);
                body.AddComponentParameter(16, "Icon", BootstrapIcon.PencilFill);
                body.AddComponentParameter(17, "style", "cursor: pointer; margin-left: 8px;");
                // Wraps the parameterless OnEditClick as a MouseEventArgs handler; the mouse
                // arguments are discarded.
                body.AddComponentParameter(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
                body.CloseComponent();
                body.AddMarkupContent(19, "\r\n                    ");

                body.OpenComponent<HxIcon>(20);
                body.AddComponentParameter(21, "Icon", BootstrapIcon.Trash);
                body.AddComponentParameter(22, "style", "cursor: pointer; margin-left: 8px;");
                body.AddComponentParameter(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteStory));
                body.CloseComponent();

                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(24, "\r\n            ");

                body.OpenElement(25, "div");
                body.OpenElement(26, "span");
                body.AddAttribute(27, "class", "text-muted");
                body.AddAttribute(28, "style", "font-size: .7em;");
                body.AddContent(29, "Created by ");
                body.AddContent(30, StoryModel.CreatedByName);
                body.AddContent(31, " on ");
                // Converts UTC to the local time zone of the running client and prints the
                // culture's short date; a null date leaves the text after "on" empty.
                body.AddContent(32, StoryModel.DateCreatedUtc?.ToLocalTime().ToString("d"));
                body.CloseElement();
                body.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }

    private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false turns prerendering off, so the component only renders once WebAssembly is
        /// running in the browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
