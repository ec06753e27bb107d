/*
 * Shows a Blazor offcanvas form for creating, editing, deleting and copying a sprint financial
 * record, with the whole render tree built by hand instead of from Razor markup. A parent calls
 * AddEditAsync, which resets the per-open state, loads the sprint and status dropdowns and the
 * record through SprintService, and then shows the panel. The form binds directly to the shared
 * _editModel field. A valid submit creates or updates that model depending on whether it has an
 * Id, and the copy-from dropdown overwrites five of its values from another financial. Success
 * closes the panel and raises FinancialSaved or FinancialDeleted, and unauthorized users are
 * redirected to the root URL.
 */
using System.Linq.Expressions;
using System.Net;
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
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;

namespace QuareVex.Client.Pages.Administration.Sprints;

/// <summary>
/// The nested attribute pins this component to interactive WebAssembly rendering without
/// prerendering, so it runs only in the browser and no server-rendered HTML comes first.
/// </summary>
[FinancialAddEditOffcanvas.WebAssemblyWithoutPrerenderAttribute]
public class FinancialAddEditOffcanvas : ComponentBase
{
    #region Services
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;
    #endregion

    #region Variables
    [Inject] protected IHxMessageBoxService MessageBox { get; set; } = null!;
    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
    [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; } = null!;

    /// <summary>
    /// Assigned only by the reference capture in RenderEditOffcanvas, which emits the panel once
    /// _editModel is non-null. Any HideAsync or ShowAsync call therefore depends on at least one
    /// render having happened after a model was loaded.
    /// </summary>
    private HxOffcanvas _editOffcanvas = null!;
    /// <summary>
    /// Null until the first LoadDataAsync. RenderEditOffcanvas renders nothing while it is null,
    /// and every input below binds straight to its properties, so edits change this instance in
    /// place.
    /// </summary>
    private SprintFinancialEditModel? _editModel;
    private List<string> _additionalErrors = [];
    private string Title = "";
    private IEnumerable<DropdownItem>? _sprints;
    private IEnumerable<DropdownItem>? _financialStatuses;
    /// <summary>
    /// A new record is one whose Id is null. A model that could not be fetched is replaced by a
    /// fresh one, so it also counts as new.
    /// </summary>
    private bool IsNew => _editModel?.Id == null;
    private bool _saving;
    /// <summary>
    /// Options for the "Sprint to copy from" select. AddEditAsync replaces this list on every open
    /// and falls back to an empty list when the caller passes none.
    /// </summary>
    private List<SprintFinancialCopyFromModel> _sprintFinancialCopyFromModels = [];
    /// <summary>
    /// The FinancialId currently chosen in the copy-from select. It is cleared on each open so the
    /// select starts at "Select...".
    /// </summary>
    private string? _financialIdToCopyFrom;
    #endregion

    #region Parameters
    /// <summary>
    /// Raised after a successful create or update, once the panel has already been hidden.
    /// </summary>
    [Parameter]
    public EventCallback FinancialSaved { get; set; }
    /// <summary>
    /// Raised after a confirmed, successful delete, once the panel has been hidden. Unlike a save,
    /// a delete shows no information message.
    /// </summary>
    [Parameter]
    public EventCallback FinancialDeleted { get; set; }
    #endregion

    protected override async Task OnInitializedAsync()
    {
    }

    /// <summary>
    /// Runs only after DataAnnotationsValidator has passed the form. Only HttpStatusCode.OK counts
    /// as success; any other status, such as 201 or 204, leads to the generic error message, and
    /// the panel stays open with the user's edits intact.
    /// </summary>
    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;

        if (_editModel != null)
        {
            // IsNew picks the call: a null Id means create, anything else means update.
            var response = IsNew ? await SprintService.CreateSprintFinancial(_editModel) : await SprintService.UpdateSprintFinancial(_editModel);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Hiding before raising FinancialSaved means the parent's handler runs with the
                // panel already closed.
                await _editOffcanvas.HideAsync();
                await FinancialSaved.InvokeAsync();
                MessengerService.AddInformation(IsNew ? "Financial created successfully." : "Financial updated successfully.");
            }
            else
                MessengerService.AddError("An error has occurred. Please try again.");
        }
        
        _saving = false;
    }

    /// <summary>
    /// Entry point for the parent component. Pass a financialId to edit that record, or null to add
    /// a new one. The order matters: state is reset, the data is loaded and a render requested, and
    /// only then is the panel shown, because the offcanvas exists only once _editModel is set.
    /// </summary>
    public async Task AddEditAsync(string? financialId = null, List<SprintFinancialCopyFromModel>? copyFromModels = null)
    {
        _additionalErrors.Clear(); 
        _financialIdToCopyFrom = null; 
        _sprintFinancialCopyFromModels = copyFromModels ?? [];
        await LoadDataAsync(financialId);
        await _editOffcanvas.ShowAsync();
    }

    /// <summary>
    /// Reloads both dropdown sources on every open. The edit model comes from
    /// GetSprintFinancialEditModelById when an id is given. If that returns null, a new model is
    /// used, so an id "abc" with no match opens as "Add Financial" and a save creates a record.
    /// </summary>
    protected async Task LoadDataAsync(string? financialId = null)
    {
        _sprints = await SprintService.GetOpenSprintSelectors(null, 3);
        _financialStatuses = await SprintService.GetFinancialStatusSelectors();

        _editModel = financialId != null ? await SprintService.GetSprintFinancialEditModelById(financialId) ?? new() : new();
        Title = IsNew ? "Add Financial" : "Edit Financial";
        
        // Requests a render so the offcanvas is emitted and its reference captured for the
        // ShowAsync call that follows.
        StateHasChanged();
    }

    /// <summary>
    /// Reachable only from the Delete button, which RenderFooter shows only when _editModel.Id is
    /// non-blank. That is why the null-forgiving access to _editModel is used here.
    /// </summary>
    private async Task DeleteAsync()
    {
        _additionalErrors.Clear();
        
        // Nothing is sent unless the user confirms. If the user declines, the panel stays open
        // unchanged.
        if (await MessageBox.ConfirmAsync("Delete Financial", "Are you sure you want to delete this financial?"))
        {
            var response = await SprintService.DeleteSprintFinancial(_editModel!.Id);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await _editOffcanvas.HideAsync();
                await FinancialDeleted.InvokeAsync();
            }
            else
                MessengerService.AddError("An error has occurred. Please try again.");
        }
    }

    /// <summary>
    /// Runs when the copy-from select changes. The source record is fetched before any
    /// confirmation, so a declined confirmation still costs one request. In that case the select
    /// keeps showing the chosen sprint while the fields stay unchanged.
    /// </summary>
    private async Task OnSprintToCopyFromChanged(string? arg)
    {
        _financialIdToCopyFrom = arg;
        
        var copySource = await SprintService.GetSprintFinancialEditModelById(_financialIdToCopyFrom!);

        if (copySource != null)
        {
            // New records are filled without asking. Existing records need confirmation because
            // their stored values will be overwritten in the form.
            if ( ! IsNew)
            {
                if ( ! await MessageBox.ConfirmAsync("Copy Financial", "This sprint financial has data. Are you sure you want to copy financial data from another sprint?"))
                    return;
            }
            
            // Only these five values are copied. SprintId, Id and TotalCost on the edit model keep
            // their current values. The callback was created with this as receiver, so Blazor
            // re-renders after the handler returns and the inputs then show the copied numbers.
            _editModel!.BillableHoursAvailable = copySource.BillableHoursAvailable;
            _editModel.FinancialStatusId = copySource.FinancialStatusId;
            _editModel.Overhead = copySource.Overhead;
            _editModel.Payroll = copySource.Payroll;
            _editModel.PerHourEmployeeCost = copySource.PerHourEmployeeCost;
        }
    }

    #region Layout
    /// <summary>
    /// Wraps everything in TelerikLayout and AuthorizeView. Authorized users get the offcanvas;
    /// anyone else gets RedirectTo with "/".
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(0);
            layout.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderEditOffcanvas));
            layout.AddAttribute(2, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => RenderNotAuthorized));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits nothing until a model is loaded. A static backdrop and a hidden close button mean the
    /// panel closes only through Cancel, a successful save or a successful delete, not by clicking
    /// outside it.
    /// </summary>
    private void RenderEditOffcanvas(RenderTreeBuilder builder)
    {
        if (_editModel == null)
            return;

        builder.OpenComponent<HxOffcanvas>(0);
        builder.AddComponentParameter(1, "Size", (OffcanvasSize?)OffcanvasSize.Large);
        builder.AddComponentParameter(2, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddComponentParameter(3, "ShowCloseButton", (bool?)false);
        builder.AddAttribute(4, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(0, "h5");
            header.AddAttribute(1, "class", "mb-0");
            header.AddContent(2, Title);
            header.CloseElement();
        }));
        builder.AddAttribute(5, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(6, "FooterTemplate", (RenderFragment)RenderFooter);
        // This capture is the only place _editOffcanvas is set, and it runs each time this subtree
        // is rendered.
        builder.AddComponentReferenceCapture(7, value => _editOffcanvas = (HxOffcanvas)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The EditForm carries the id "editForm" because the Save button sits in the offcanvas footer,
    /// outside the form element. HxSubmit reaches the form through its FormId instead of by
    /// nesting.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddComponentParameter(1, "Model", _editModel);
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        builder.AddComponentParameter(3, "id", "editForm");
        builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            // Enables data-annotation validation on _editModel. Without it, OnValidSubmit would
            // fire with no attribute checks at all.
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();
            form.OpenComponent<HxTabPanel>(1);
            form.AddComponentParameter(2, "NavVariant", NavVariant.Underline);
            // Only the active tab's content is rendered. With the single "details" tab, that is
            // always the detail card.
            form.AddComponentParameter(3, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            form.AddComponentParameter(4, "InitialActiveTabId", "details");
            form.AddAttribute(5, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<HxTab>(0);
                tabs.AddComponentParameter(1, "Title", "Details");
                tabs.AddComponentParameter(2, "Id", "details");
                tabs.AddComponentParameter(3, "ContentCssClass", "sc-tab");
                tabs.AddAttribute(4, "Content", (RenderFragment)(content =>
                {
                    content.OpenComponent<HxCard>(0);
                    content.AddAttribute(1, "BodyTemplate", (RenderFragment)RenderDetailFields);
                    content.CloseComponent();
                }));
                tabs.CloseComponent();
            }));
            form.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The sequence numbers are fixed literals, unique within this method, which Blazor's diffing
    /// relies on. A new field needs numbers that are not already used here. On the 12-column
    /// Bootstrap grid the two col-6 selects fill the first row. The five col-md-4 fields fill two
    /// rows of three and two on medium and larger screens: Hours, Per Hour and Status first, then
    /// Overhead and Payroll.
    /// </summary>
    private void RenderDetailFields(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row gy-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-6");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(4);
        builder.AddComponentParameter(5, "Label", "Sprint");
        builder.AddComponentParameter(6, "Data", _sprints);
        builder.AddComponentParameter(7, "AutoSort", false);
        builder.AddComponentParameter(8, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(9, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(10, "Nullable", (bool?)true);
        builder.AddComponentParameter(11, "NullText", "Select...");
        builder.AddComponentParameter(12, "NullDataText", "Loading...");
        builder.AddComponentParameter(13, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(14, "InputCssClass", "");
        builder.AddComponentParameter(15, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
        // Value, ValueChanged and ValueExpression together form a two-way binding. The expression
        // also tells the validator which model property owns this field's messages.
        builder.AddComponentParameter(16, "Value", _editModel!.SprintId);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editModel!.SprintId = value));
        builder.AddComponentParameter(18, "ValueExpression", (Expression<Func<string>>)(() => _editModel!.SprintId));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "col-6");
        // Unlike the other inputs, this select is not bound to the model. Its ValueChanged runs
        // OnSprintToCopyFromChanged, which writes _financialIdToCopyFrom and copies values into
        // the model.
        builder.OpenComponent<HxSelect<string, SprintFinancialCopyFromModel>>(21);
        builder.AddComponentParameter(22, "Label", "Sprint to copy from");
        builder.AddComponentParameter(23, "Data", (IEnumerable<SprintFinancialCopyFromModel>)_sprintFinancialCopyFromModels);
        builder.AddComponentParameter(24, "AutoSort", false);
        builder.AddComponentParameter(25, "Value", _financialIdToCopyFrom);
        builder.AddComponentParameter(26, "ValueExpression", (Expression<Func<string?>>)(() => _financialIdToCopyFrom));
        // Because the handler is async, the copied values appear only after it completes and the
        // automatic re-render runs.
        builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSprintToCopyFromChanged));
        builder.AddComponentParameter(28, "TextSelector", (Func<SprintFinancialCopyFromModel, string>)(p => p.SprintName));
        builder.AddComponentParameter(29, "ValueSelector", (Func<SprintFinancialCopyFromModel, string>)(p => p.FinancialId));
        builder.AddComponentParameter(30, "Nullable", (bool?)true);
        builder.AddComponentParameter(31, "NullText", "Select...");
        builder.AddComponentParameter(32, "NullDataText", "Loading...");
        builder.AddComponentParameter(33, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(34, "InputCssClass", "");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "col-md-4");
        builder.OpenComponent<HxInputNumber<decimal>>(37);
        // Decimals 0 shows and accepts whole numbers only, even though the bound properties are
        // decimal.
        builder.AddComponentParameter(38, "Decimals", (int?)0);
        builder.AddComponentParameter(39, "Label", "Hours Avail");
        builder.AddComponentParameter(40, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(41, "Value", _editModel.BillableHoursAvailable);
        builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _editModel!.BillableHoursAvailable = value));
        builder.AddComponentParameter(43, "ValueExpression", (Expression<Func<decimal>>)(() => _editModel!.BillableHoursAvailable));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "col-md-4");
        builder.OpenComponent<HxInputNumber<decimal?>>(46);
        builder.AddComponentParameter(47, "Decimals", (int?)0);
        builder.AddComponentParameter(48, "Label", "Per Hour Emp Cost");
        builder.AddComponentParameter(49, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(50, "Value", _editModel.PerHourEmployeeCost);
        builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _editModel!.PerHourEmployeeCost = value));
        builder.AddComponentParameter(52, "ValueExpression", (Expression<Func<decimal?>>)(() => _editModel!.PerHourEmployeeCost));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "col-md-4");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(55);
        builder.AddComponentParameter(56, "Label", "Status");
        builder.AddComponentParameter(57, "Data", _financialStatuses);
        builder.AddComponentParameter(58, "AutoSort", false);
        builder.AddComponentParameter(59, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(60, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(61, "Nullable", (bool?)true);
        builder.AddComponentParameter(62, "NullText", "Select...");
        builder.AddComponentParameter(63, "NullDataText", "Loading...");
        builder.AddComponentParameter(64, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(65, "InputCssClass", "");
        builder.AddComponentParameter(66, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
        builder.AddComponentParameter(67, "Value", _editModel.FinancialStatusId);
        builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editModel!.FinancialStatusId = value));
        builder.AddComponentParameter(69, "ValueExpression", (Expression<Func<string>>)(() => _editModel!.FinancialStatusId));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "col-md-4");
        builder.OpenComponent<HxInputNumber<decimal>>(72);
        builder.AddComponentParameter(73, "Decimals", (int?)0);
        builder.AddComponentParameter(74, "Label", "Overhead");
        builder.AddComponentParameter(75, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(76, "Value", _editModel.Overhead);
        builder.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _editModel!.Overhead = value));
        builder.AddComponentParameter(78, "ValueExpression", (Expression<Func<decimal>>)(() => _editModel!.Overhead));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "col-md-4");
        builder.OpenComponent<HxInputNumber<decimal>>(81);
        builder.AddComponentParameter(82, "Decimals", (int?)0);
        builder.AddComponentParameter(83, "Label", "Payroll");
        builder.AddComponentParameter(84, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(85, "Value", _editModel.Payroll);
        builder.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _editModel!.Payroll = value));
        builder.AddComponentParameter(87, "ValueExpression", (Expression<Func<decimal>>)(() => _editModel!.Payroll));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "col-md-4");
        // Display only: it is disabled and has no ValueChanged, so the user cannot edit it and the
        // component never writes TotalCost. The shown value comes from whatever the model holds,
        // and this method does not recompute it when the other fields change.
        builder.OpenComponent<HxInputNumber<decimal?>>(90);
        builder.AddComponentParameter(91, "Decimals", (int?)0);
        builder.AddComponentParameter(92, "Label", "Total Cost");
        builder.AddComponentParameter(93, "Value", _editModel.TotalCost);
        builder.AddComponentParameter(94, "ValueExpression", (Expression<Func<decimal?>>)(() => _editModel!.TotalCost));
        builder.AddComponentParameter(95, "Enabled", (bool?)false);
        builder.AddComponentParameter(96, "LabelCssClass", "text-muted small");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Delete is tied to a non-blank Id, which is a stricter test than IsNew's null check. Cancel
    /// only hides the panel and leaves any edits in the in-memory model, which the next
    /// AddEditAsync discards by reloading.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100");

        if (!string.IsNullOrWhiteSpace(_editModel?.Id))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "float: left;");
            builder.OpenComponent<HxButton>(4);
            builder.AddComponentParameter(5, "Text", "Delete");
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await DeleteAsync()));
            builder.AddComponentParameter(7, "Color", (ThemeColor?)ThemeColor.Danger);
            builder.AddComponentParameter(8, "Outline", (bool?)true);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "style", "float: right;");
        builder.OpenComponent<HxButton>(11);
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await _editOffcanvas.HideAsync()));
        builder.AddComponentParameter(13, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Cancel")));
        builder.CloseComponent();
        builder.OpenComponent<HxSubmit>(15);
        builder.AddComponentParameter(16, "Color", (ThemeColor?)ThemeColor.Primary);
        // Must match the id given to the EditForm in RenderBody, or Save would not submit the
        // form.
        builder.AddComponentParameter(17, "FormId", "editForm");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Save")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Static because it reads no component state. It sends unauthorized users to the site root.
    /// </summary>
    private static void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RedirectTo>(0);
        builder.AddComponentParameter(1, "Url", "/");
        builder.CloseComponent();
    }
    #endregion

    /// <summary>
    /// Applied to the outer component through the class attribute. Choosing
    /// InteractiveWebAssemblyRenderMode with prerender false means the lifecycle methods run only
    /// in the WebAssembly runtime.
    /// </summary>
    private sealed class WebAssemblyWithoutPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
