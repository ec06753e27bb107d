/*
 * Shows a confirmation dialog that turns a given list of support stories into billables assigned
 * to a sprint. On initialization it loads the open sprint choices and the current sprint at the
 * same time, then preselects the current sprint. A parent calls Show with the stories, which
 * stores them and opens the modal captured during rendering. Create sends the stories with the
 * selected sprint; on 200 OK it raises BillablesCreated and closes, otherwise it shows the
 * response body as an error. The dialog has a static backdrop, no close button and ignores Escape,
 * so it is closed through its own buttons.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Billing;

/// <summary>
/// Uses the nested attribute at the end of the class, so the component runs interactively in
/// WebAssembly with no prerender pass.
/// </summary>
[NoPrerenderWebAssemblyRenderMode]
public class CreateBillablesFromSupportModal : ComponentBase
{
    [Inject] private BillablesService BillablesService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    [Parameter]
    public EventCallback BillablesCreated { get; set; }

    private HxModal _modal;
    /// <summary>
    /// Null until LoadSprints completes; while it is null the select shows its NullDataText.
    /// </summary>
    private IEnumerable<DropdownItem> _sprints;
    /// <summary>
    /// Null when the service reports no current sprint, which leaves nothing preselected.
    /// </summary>
    private Sprint _currentSprint;
    /// <summary>
    /// Set by Show and read both when rendering the summary and when building the create request.
    /// </summary>
    private List<BillableStoryViewModel> _supportStories { get; set; }
    private string _selectedSprintId;
    /// <summary>
    /// Drives the loader overlay in the modal body while the create request is pending.
    /// </summary>
    private bool _isBusy;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Both requests run concurrently, and WhenAll waits for both so _currentSprint is set
        // before the preselection below.
        await Task.WhenAll(
            LoadSprints(),
            LoadCurrentSprint()
        );

        // With no current sprint this stays null, the select shows "Select..." and Create remains
        // disabled.
        _selectedSprintId = _currentSprint?.Id;
    }

    private async Task LoadSprints()
    {
        _sprints = await SprintService.GetOpenSprintSelectors(null, 3);
    }

    private async Task LoadCurrentSprint()
    {
        _currentSprint = await SprintService.GetCurrentSprint();
    }

    //Open the modal
    public async Task Show(List<BillableStoryViewModel> supportStories)
    {
        // Stored before opening so the modal body renders with these stories' count and total.
        _supportStories = supportStories;

        // _modal is assigned by the reference capture in BuildRenderTree, so Show works only after
        // this component has rendered once.
        await _modal.ShowAsync();
    }

    //Create the billables
    public async Task CreateBillables()
    {
        // Called through an EventCallback, the component re-renders when this method first awaits,
        // so the loader is visible during the request.
        _isBusy = true;

        var model = new BillablesFromSupportCreateModel
            {
                SprintId = _selectedSprintId,
                SupportStorys = _supportStories
        };
        var response = await BillablesService.CreateBillablesFromSupport(model);

        //Response
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The parent is notified before the modal closes, letting it refresh its data.
            await BillablesCreated.InvokeAsync();
            await _modal.HideAsync();
        }
        else
        {
            // Any status other than 200 OK shows the response body as an error message, and the
            // dialog stays open.
            MessengerService.AddError(await response.Content.ReadAsStringAsync());
        }

        // Reset in both branches so the loader hides whether the request succeeded or not.
        _isBusy = false;
    }

    /// <summary>
    /// The tree is built by hand; each sequence number is a fixed literal for its position so the
    /// renderer can diff consistently between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<HxModal>(2);
            layout.AddComponentParameter(3, "Centered", (bool?)true);
            layout.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            layout.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            layout.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Regular);
            layout.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
            layout.AddAttribute(8, "BodyTemplate", (RenderFragment)BuildModalBody);
            // Stores the rendered HxModal instance used by Show, CreateBillables and the Cancel
            // button.
            layout.AddComponentReferenceCapture(9, reference => _modal = (HxModal)reference);
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Rendered as the modal's BodyTemplate, so it reflects the current field values each time the
    /// modal re-renders.
    /// </summary>
    private void BuildModalBody(RenderTreeBuilder body)
    {
        body.OpenComponent<TelerikLoaderContainer>(0);
        body.AddComponentParameter(1, "Visible", _isBusy);
        body.AddComponentParameter(2, "Text", "Please wait...");
        body.CloseComponent();

        //Summary
        body.OpenElement(3, "div");
        body.AddAttribute(4, "class", "row");
        body.OpenElement(5, "div");
        body.AddAttribute(6, "class", "col-md");
        body.AddAttribute(7, "style", "text-align: center;");
        body.AddMarkupContent(8, "<p style=\"font-size: 1.2em;\">Are you sure you want to create billables from the selected support stories?</p>");
        body.OpenElement(9, "P");
        body.AddContent(10, "Doing this will create");
        body.CloseElement();
        body.OpenElement(11, "p");
        body.AddAttribute(12, "style", "font-size: 1.6em; font-weight: bold;");
        // With no stories stored this renders empty rather than a number.
        body.AddContent(13, _supportStories?.Count());
        body.CloseElement();
        body.AddMarkupContent(14, "<p>new billables for the selected sprint totaling</p>");
        body.OpenElement(15, "p");
        body.AddAttribute(16, "style", "font-size: 1.8em; font-weight: bold;");
        // Reads Amount.Value, so every story needs an Amount here; for example amounts 120.50 and
        // 79.50 sum to 200 and show as $200.00 under an en-US culture.
        body.AddContent(17, _supportStories.Sum(p => p.Amount.Value).ToString("C"));
        body.CloseElement();
        body.CloseElement();
        body.CloseElement();

        //Sprint selection
        body.OpenElement(18, "div");
        body.AddAttribute(19, "class", "row");
        body.OpenElement(20, "div");
        body.AddAttribute(21, "class", "col-md");
        // Value, ValueChanged and ValueExpression together bind the select two ways to
        // _selectedSprintId, using each item's Value as the stored sprint id.
        body.OpenComponent<HxSelect<string, DropdownItem>>(22);
        body.AddComponentParameter(23, "Label", "Sprint");
        body.AddComponentParameter(24, "Data", _sprints);
        // Keeps the sprints in the order the service returned them.
        body.AddComponentParameter(25, "AutoSort", false);
        body.AddComponentParameter(26, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        body.AddComponentParameter(27, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        // Lets the user pick "Select..." again, which sets the id to null and disables Create.
        body.AddComponentParameter(28, "Nullable", (bool?)true);
        body.AddComponentParameter(29, "NullText", "Select...");
        body.AddComponentParameter(30, "NullDataText", "Loading...");
        body.AddComponentParameter(31, "LabelCssClass", "small text-muted");
        body.AddComponentParameter(32, "Value", _selectedSprintId);
        body.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedSprintId = value));
        body.AddComponentParameter(34, "ValueExpression", (Expression<Func<string>>)(() => _selectedSprintId));
        body.CloseComponent();
        body.CloseElement();
        body.CloseElement();

        //Buttons
        body.OpenElement(35, "div");
        body.AddAttribute(36, "class", "row");
        body.AddAttribute(37, "style", "margin-top: 20px;");

        body.OpenElement(38, "div");
        body.AddAttribute(39, "class", "col-md");
        body.OpenElement(40, "div");
        body.AddAttribute(41, "class", "d-grid gap-2");
        body.OpenComponent<HxButton>(42);
        body.AddComponentParameter(43, "Text", "Cancel");
        body.AddComponentParameter(44, "Color", (ThemeColor?)ThemeColor.Secondary);
        // Closes without clearing anything; the stored stories stay until the next Show replaces
        // them.
        body.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _modal.HideAsync()));
        body.CloseComponent();
        body.CloseElement();
        body.CloseElement();

        body.OpenElement(46, "div");
        body.AddAttribute(47, "class", "col-md");
        body.OpenElement(48, "div");
        body.AddAttribute(49, "class", "d-grid gap-2");
        body.OpenComponent<HxButton>(50);
        body.AddComponentParameter(51, "Text", "Create");
        body.AddComponentParameter(52, "Color", (ThemeColor?)ThemeColor.Primary);
        // Create is enabled only while a sprint id is selected.
        body.AddComponentParameter(53, "Enabled", (bool?)(_selectedSprintId != null));
        body.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateBillables));
        body.CloseComponent();
        body.CloseElement();
        body.CloseElement();

        body.CloseElement();
    }

    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Disabling prerender means the component renders only once it runs in the browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
