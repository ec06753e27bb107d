/*
 * Provides a side panel where an employee's sprint resource (a sprint and a number of available
 * hours) is created or edited. A parent calls AddEditAsync, which resets the form, opens the panel
 * and then loads the open sprints and either the stored edit model or a new one; until the model
 * arrives the body shows a loader. The render tree is built by hand: a layout wraps an
 * AuthorizeView that shows the panel only under the "Company User" policy and otherwise redirects
 * to the site root. On a valid submit the model is created or updated according to IsNew; an OK
 * response closes the panel, raises ResourceSaved and shows a success message, and any other
 * response shows an error.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Models.EmployeeResources;
using System.Linq.Expressions;
using System.Net;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Employees;

/// <summary>
/// The render mode comes from the nested attribute at the bottom of the class, which selects
/// interactive WebAssembly with prerendering turned off.
/// </summary>
[EmployeeResourceEditOffcanvas.PrivateComponentRenderMode]
public class EmployeeResourceEditOffcanvas : ComponentBase
{
    [Inject] protected IHxMessageBoxService MessageBox { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] protected EmployeeResourceService ResourceService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;
    /// <summary>
    /// Raised after a create or update returns OK, once the panel has been hidden.
    /// </summary>
    [Parameter] public EventCallback ResourceSaved { get; set; }
    [Parameter] public EventCallback ResourceDeleted { get; set; }

    /// <summary>
    /// Cleared each time the panel opens and each time a submit starts.
    /// </summary>
    private List<string> _additionalErrors = [];
    /// <summary>
    /// Null means "still loading": RenderBody shows the loader instead of the form, and the card
    /// body dereferences it with the null-forgiving operator because it renders only when this is
    /// set.
    /// </summary>
    private EmployeeSprintResourceEditModel? _editModel;
    /// <summary>
    /// Set through the component reference capture in RenderOffcanvas, so AddEditAsync can run only
    /// after the component has rendered at least once.
    /// </summary>
    private HxOffcanvas _offcanvas = null!;
    string Title => IsNew ? "New Resource" : "Edit Resource";
    /// <summary>
    /// Set in LoadDataAsync from whether a resource id was passed; it picks the title, the
    /// create-or-update call and the success message.
    /// </summary>
    private bool IsNew;
    private List<DropdownItem> _sprints = [];
    
    /// <summary>
    /// Nulls the model before showing the panel so that it opens on the loader rather than on the
    /// previously edited record.
    /// </summary>
    public async Task AddEditAsync(string employeeId, string? resourceId = null)
    {
        _additionalErrors.Clear();
        _editModel = null;
        await _offcanvas.ShowAsync();
        await LoadDataAsync(employeeId, resourceId);
    }

    protected async Task LoadDataAsync(string employeeId, string? resourceId = null)
    {
        IsNew = resourceId == null;
        _sprints = await SprintService.GetOpenSprintSelectors(null, 3);
        // If an id is given but the service returns null, a blank model for the employee is used
        // while IsNew stays false. For example, an id "r1" that returns null opens an empty form
        // whose save calls UpdateResource.
        _editModel = resourceId != null ? (await ResourceService.GetResourceEditModelById(resourceId) ?? new EmployeeSprintResourceEditModel { EmployeeId = employeeId }) : new EmployeeSprintResourceEditModel { EmployeeId = employeeId };

        // Needed because this runs from a call made by the parent rather than from this
        // component's own event handler, so Blazor does not re-render it automatically.
        StateHasChanged();
    }

    /// <summary>
    /// EditForm calls this only after DataAnnotations validation passes, and the model is sent as
    /// the user edited it.
    /// </summary>
    private async Task OnValidSubmit(EditContext editContext)
    {
        if (_editModel == null) return;

        _additionalErrors.Clear();
        
        HttpResponseMessage saveResult;
        if(IsNew)
            saveResult = await ResourceService.CreateResource(_editModel);
        else
            saveResult = await ResourceService.UpdateResource(_editModel);

        // Only status 200 counts as success; a 201 or 204 response, for example, goes to the error
        // branch.
        if (saveResult.StatusCode == HttpStatusCode.OK)
        {
            await _offcanvas.HideAsync();
            await ResourceSaved.InvokeAsync();
            MessengerService.AddInformation(IsNew ? "Resource added successfully" : "Resource updated successfully");
        }
        else
        {
            MessengerService.AddError("There was an error saving the resource.");
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.AddMarkupContent(2, "<style>\r\n        .sc-tab {\r\n            height: calc(100vh - 230px);\r\n            overflow-y: auto;\r\n            overflow-x: hidden;\r\n        }\r\n    </style>\r\n    ");
            layoutBuilder.OpenComponent<AuthorizeView>(3);
            layoutBuilder.AddComponentParameter(4, "Policy", "Company User");
            // The authorized branch ignores the authentication state and renders the offcanvas
            // directly.
            layoutBuilder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderOffcanvas));
            layoutBuilder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectTo>(7);
                redirectBuilder.AddComponentParameter(8, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderOffcanvas(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxOffcanvas>(10);
        // With a static backdrop and no close button, the panel closes only through Cancel or
        // after a successful save.
        builder.AddComponentParameter(11, "Size", (OffcanvasSize?)OffcanvasSize.Large);
        builder.AddComponentParameter(12, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddComponentParameter(13, "ShowCloseButton", (bool?)false);
        builder.AddAttribute(14, "HeaderTemplate", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenElement(15, "h5");
            headerBuilder.AddAttribute(16, "class", "mb-0");
            headerBuilder.AddContent(17, Title);
            headerBuilder.CloseElement();
        }));
        builder.AddAttribute(18, "BodyTemplate", (RenderFragment)RenderBody);
        // Captures the HxOffcanvas instance into _offcanvas on every render.
        builder.AddComponentReferenceCapture(19, value => _offcanvas = (HxOffcanvas)value);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        if (_editModel != null)
        {
            builder.OpenComponent<EditForm>(20);
            builder.AddComponentParameter(21, "Model", _editModel);
            builder.AddComponentParameter(22, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is not used; the form content reads _editModel directly.
            builder.AddAttribute(23, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<TelerikLoaderContainer>(24);
        builder.AddComponentParameter(25, "Visible", true);
        builder.AddComponentParameter(26, "Text", "Loading details...");
        builder.CloseComponent();
    }

    private void RenderFormContent(RenderTreeBuilder builder)
    {
        // Applies the model's data-annotation rules, so a submit with an invalid field never
        // reaches OnValidSubmit.
        builder.OpenComponent<DataAnnotationsValidator>(30);
        builder.CloseComponent();

        builder.OpenComponent<HxCard>(31);
        builder.AddComponentParameter(32, "CssClass", "");
        builder.AddAttribute(33, "BodyTemplate", (RenderFragment)RenderCardBody);
        builder.CloseComponent();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "row");
        builder.AddAttribute(36, "style", "margin-top: 8px;");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "col-md");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "style", "float: right;");

        builder.OpenComponent<HxButton>(41);
        builder.AddComponentParameter(42, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(43, "Text", "Cancel");
        // Cancel only hides the panel and leaves the model as it was; the next AddEditAsync resets
        // it.
        builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
        builder.CloseComponent();

        builder.OpenComponent<HxSubmit>(45);
        builder.AddComponentParameter(46, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(submitBuilder => submitBuilder.AddContent(48, "Save")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "row mb-3");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "col-md");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(54);
        builder.AddComponentParameter(55, "Label", "Sprint");
        builder.AddComponentParameter(56, "Data", (IEnumerable<DropdownItem>)_sprints);
        builder.AddComponentParameter(57, "AutoSort", false);
        // Each sprint option shows its Name and stores its Value as the model's SprintId string.
        builder.AddComponentParameter(58, "TextSelector", new Func<DropdownItem, string>(p => p.Name));
        builder.AddComponentParameter(59, "ValueSelector", new Func<DropdownItem, string>(p => p.Value));
        // Allowing null adds a "Select..." entry that sets SprintId to null; "Loading..." is shown
        // while the data is null.
        builder.AddComponentParameter(60, "Nullable", (bool?)true);
        builder.AddComponentParameter(61, "NullText", "Select...");
        builder.AddComponentParameter(62, "NullDataText", "Loading...");
        builder.AddComponentParameter(63, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(64, "InputCssClass", "");
        builder.AddComponentParameter(65, "Value", _editModel!.SprintId);
        builder.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _editModel!.SprintId = value; }));
        // The expression tells the form which model field this input is bound to, so validation
        // messages appear against SprintId.
        builder.AddComponentParameter(67, "ValueExpression", (Expression<Func<string>>)(() => _editModel!.SprintId));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "row mb-3");
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "col-md-10");
        // The slider runs from 0 to 100 in whole steps, and the hours field is a float.
        builder.OpenComponent<HxInputRange<float>>(74);
        builder.AddComponentParameter(75, "Step", 1f);
        // With OnChange the model is updated when the slider value is committed, not on every
        // movement while dragging.
        builder.AddComponentParameter(76, "BindEvent", (BindEvent?)BindEvent.OnChange);
        builder.AddComponentParameter(77, "Label", "Available Hours");
        builder.AddComponentParameter(78, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(79, "Min", 0f);
        builder.AddComponentParameter(80, "Max", 100f);
        builder.AddComponentParameter(81, "Value", _editModel!.ResourceHoursAvailable);
        builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<float>(this, value => { _editModel!.ResourceHoursAvailable = value; }));
        builder.AddComponentParameter(83, "ValueExpression", (Expression<Func<float>>)(() => _editModel!.ResourceHoursAvailable));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "col-md-2");
        builder.AddAttribute(86, "style", "padding-top: 22px; text-align: center;");
        builder.OpenElement(87, "span");
        builder.AddAttribute(88, "style", "font-size: 1.4em; font-weight: bold;");
        // Shows the current hours next to the slider; it refreshes after each committed change
        // re-renders the component.
        builder.AddContent(89, _editModel!.ResourceHoursAvailable);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Gives the component interactive WebAssembly rendering with no server prerender, so its
    /// injected services and handlers run in the browser.
    /// </summary>
    private sealed class PrivateComponentRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
