/*
 * Drives the invoice-creation step of the billing page: selection state, switches for emailing
 * invoices and attaching billable files, a SignalR connection that reports each created invoice,
 * and the markup for a select-all checkbox and the creation modal. ConfigureHubConnection connects
 * to "/billinghub", registers an "InvoiceCreated" handler that appends each message to
 * _invoicesCreatedHubMessageModels and re-renders, then joins a group keyed by the user id.
 * RenderInvoiceCreationContent reads _creatingInvoices and _invoiceCreationComplete to choose
 * between the options form, a progress message and a Close button. It lists every received message
 * whenever the form is not shown. AddInvoiceCreationContent appends a result the same way the hub
 * handler does.
 */
using Agilx.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Quickbooks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace QuareVex.Client.Pages.Billing;
public partial class Index : ComponentBase, IDisposable
{
    // Data collections
    private BillableGridFilterModel Filter { get; set; } = new();


    private IEnumerable<DropdownItem> _projects = new List<DropdownItem>();
    
    /// <summary>
    /// Starts true, so the "Send pdf invoices via email" switch is on when the modal first renders.
    /// RenderInvoiceCreationContent binds it two-way.
    /// </summary>
    private bool _emailInvoices = true;

    // Services
    [Inject] QuickbooksService QuickbooksService { get; set; } = default!;
    [Inject] BillablesService BillablesService { get; set; } = default!;
    [Inject] Services.Api.Sprints.SprintService SprintService { get; set; } = default!;
    [Inject] Services.Api.Projects.ProjectService ProjectService { get; set; } = default!;
    [Inject] Services.Api.Clients.ClientService ClientService { get; set; } = default!;
    [Inject] IHxMessengerService MessengerService { get; set; } = default!;
    [Inject] NavigationManager NavigationManager { get; set; } = default!;
    [Inject] StateContainer StateContainer { get; set; } = default!;

    private bool _initialLoad = true;
    /// <summary>
    /// RenderCheckbox compares the count of this list with the number of eligible billables to
    /// decide whether select-all shows as checked.
    /// </summary>
    private List<BillableViewModel> _selectedBillables = new();
    private List<RecurringBillableViewModel> _selectedRecurring = new();
    private List<BillableStoryViewModel> _selectedBillableStories = new();

    [Inject] IAuthorizationService AuthService { get; set; } = default!;
    /// <summary>
    /// Results rendered in arrival order. Both the hub handler and AddInvoiceCreationContent append
    /// to it, and both recreate it if it has been set to null.
    /// </summary>
    private List<QuickbooksClientInvoicesCreatedHubMessageModel> _invoicesCreatedHubMessageModels = new();
    
    private string _selectedInvoiceNumber = "";

    private async Task ConfigureHubConnection()
    {
        // The connection is built with automatic reconnect, so a dropped connection retries
        // instead of ending the message stream.
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(NavigationManager.ToAbsoluteUri("/billinghub"),options =>
            {
                // Wraps the default handler in IncludeRequestCredentialsMessageHandler, so each
                // HTTP request the hub makes passes through it before reaching innerHandler.
                options.HttpMessageHandlerFactory = innerHandler =>
                {
                    return new SignalR.IncludeRequestCredentialsMessageHandler
                    {
                        InnerHandler = innerHandler
                    };
                };
            })
            .WithAutomaticReconnect()
            .Build();
            
        // Registered before StartAsync so messages sent right after connecting are not missed. The
        // callback can run outside the renderer's context, so InvokeAsync queues StateHasChanged
        // there; the returned task is not awaited.
        _hubConnection.On<QuickbooksClientInvoicesCreatedHubMessageModel>("InvoiceCreated", (model) =>
        {
            _invoicesCreatedHubMessageModels ??= [];
            _invoicesCreatedHubMessageModels.Add(model);
            InvokeAsync(StateHasChanged);
        });

        // The connection must be started before SendAsync, because sending on a connection that is
        // not connected throws.
        await _hubConnection.StartAsync();

        if (_hubConnection is not null)
        {
            // When _auth is null, the group-join call is sent with a null argument.
            await _hubConnection.SendAsync("AddToGroup", _auth?.User.GetUserId());
        }
    }
    
    /// <summary>
    /// The literal numbers are render-tree sequence numbers. Blazor diffs by them, so each must
    /// stay constant and unique at its call site. The checkbox is hidden when no billable is
    /// eligible.
    /// </summary>
    private void RenderCheckbox(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(239, "input");
        __builder.AddAttribute(240, "type", "checkbox");
        __builder.AddAttribute(241, "class", "k-checkbox k-grid-checkbox telerik-blazor k-rounded-md k-checkbox-md");
        __builder.AddAttribute(242, "id", "selectAllCb");
        // Eligible means non-null, Quickbooks configured and not yet invoiced. Example: 3 eligible
        // and 3 selected gives checked. With 0 eligible and 0 selected, the counts match but the
        // non-zero test makes it unchecked. With _billables null, the right side is null and a
        // non-null selection never equals it.
        __builder.AddAttribute(243, "checked", _selectedBillables?.Count == _billables?.Count(b =>  b != null && b.IsQuickbooksConfigured && b.QuickbooksInvoiceId == null) && _selectedBillables?.Count != 0);
        // A null count compares false with 0, so a null _billables also hides the checkbox.
        __builder.AddAttribute(244, "style", _billables?.Count(b =>  b != null && b.IsQuickbooksConfigured && b.QuickbooksInvoiceId == null) > 0 ? "visibility: visible;" : "visibility: hidden;");
        __builder.AddAttribute(245, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => SelectAllBillablesChanged(e)));
        __builder.AddAttribute(246, "b-mfpiuy0uml");
        __builder.CloseElement();
    }
    
    /// <summary>
    /// Delegates to the same SelectAllBillablesChanged that the rendered checkbox's onchange calls.
    /// </summary>
    private Task OnSelectAllCheckboxChanged(ChangeEventArgs e)
    {
        return SelectAllBillablesChanged(e);
    }

    /// <summary>
    /// Three states. The form shows when not creating. The progress text shows while creating and
    /// not complete. The Close button shows once complete. The result list appears in the last two
    /// states whenever it has entries.
    /// </summary>
    private void RenderInvoiceCreationContent(RenderTreeBuilder __builder3)
    {
        // The form branch ends with return, so the result list and Close button never render
        // beside the options.
        if (!_creatingInvoices)
        {
            __builder3.OpenElement(761, "div");
            __builder3.AddAttribute(762, "class", "row");
            __builder3.AddAttribute(763, "style", "margin: 12px");
            __builder3.AddAttribute(764, "b-mfpiuy0uml");
            __builder3.OpenElement(765, "div");
            __builder3.AddAttribute(766, "class", "col-md");
            __builder3.AddAttribute(767, "b-mfpiuy0uml");
            __builder3.OpenElement(768, "div");
            __builder3.AddAttribute(769, "style", "margin: 12px");
            __builder3.AddAttribute(770, "b-mfpiuy0uml");
            __builder3.OpenComponent<HxSwitch>(771);
            __builder3.AddComponentParameter(772, "Text", "Send pdf invoices via email");
            __builder3.AddComponentParameter(773, "Value", ((bool)(_emailInvoices)));
            // ValueChanged writes the switch's new value into the field. ValueExpression gives the
            // switch the bound expression it uses for validation and display.
            __builder3.AddComponentParameter(774, "ValueChanged", ((Microsoft.AspNetCore.Components.EventCallback<bool>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, (bool __value) => _emailInvoices = __value, _emailInvoices)))));
            __builder3.AddComponentParameter(775, "ValueExpression", ((System.Linq.Expressions.Expression<System.Func<bool>>)(() => _emailInvoices)));
            __builder3.CloseComponent();
            __builder3.CloseElement();
            __builder3.AddMarkupContent(776, "\r\n                                        ");
            __builder3.OpenElement(777, "div");
            __builder3.AddAttribute(778, "style", "margin: 12px");
            __builder3.AddAttribute(779, "b-mfpiuy0uml");
            __builder3.OpenComponent<HxSwitch>(780);
            __builder3.AddComponentParameter(781, "Text", "Attach Billable files");
            __builder3.AddComponentParameter(782, "Value", ((bool)(_sendBillableAttachments)));
            __builder3.AddComponentParameter(783, "ValueChanged", ((Microsoft.AspNetCore.Components.EventCallback<bool>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, (bool __value) => _sendBillableAttachments = __value, _sendBillableAttachments)))));
            __builder3.AddComponentParameter(784, "ValueExpression", ((System.Linq.Expressions.Expression<System.Func<bool>>)(() => _sendBillableAttachments)));
            __builder3.CloseComponent();
            __builder3.CloseElement();
            __builder3.CloseElement();
            __builder3.CloseElement();
            __builder3.AddMarkupContent(785, "\r\n                                ");
            __builder3.OpenElement(786, "div");
            __builder3.AddAttribute(787, "class", "row");
            __builder3.AddAttribute(788, "style", "margin: 20px");
            __builder3.AddAttribute(789, "b-mfpiuy0uml");
            __builder3.OpenElement(790, "div");
            __builder3.AddAttribute(791, "class", "col-md d-grid gap-2");
            __builder3.AddAttribute(792, "b-mfpiuy0uml");
            __builder3.OpenComponent<HxButton>(793);
            __builder3.AddComponentParameter(794, "Size", ((Havit.Blazor.Components.Web.Bootstrap.ButtonSize?)(ButtonSize.Small)));
            __builder3.AddComponentParameter(795, "Text", "Cancel");
            __builder3.AddComponentParameter(796, "Color", ((Havit.Blazor.Components.Web.Bootstrap.ThemeColor?)(ThemeColor.Secondary)));
            // Cancel only hides the modal; the selections and switch values are left as they are.
            __builder3.AddComponentParameter(797, "OnClick", ((Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _qbModal.HideAsync()))));
            __builder3.CloseComponent();
            __builder3.CloseElement();
            __builder3.AddMarkupContent(798, "\r\n                                    ");
            __builder3.OpenElement(799, "div");
            __builder3.AddAttribute(800, "class", "col-md d-grid gap-2");
            __builder3.AddAttribute(801, "b-mfpiuy0uml");
            __builder3.OpenComponent<HxButton>(802);
            __builder3.AddComponentParameter(803, "Size", ((Havit.Blazor.Components.Web.Bootstrap.ButtonSize?)(ButtonSize.Small)));
            __builder3.AddComponentParameter(804, "Text", "Create");
            __builder3.AddComponentParameter(805, "Color", ((Havit.Blazor.Components.Web.Bootstrap.ThemeColor?)(ThemeColor.Primary)));
            // Create starts the batch through CreateBatchInvoices with the current switch values
            // held in the fields.
            __builder3.AddComponentParameter(806, "OnClick", ((Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CreateBatchInvoices))));
            __builder3.CloseComponent();
            __builder3.CloseElement();
            __builder3.CloseElement();
            return;
        }
        else if (!_invoiceCreationComplete)
        {
            __builder3.AddMarkupContent(807, "<div style=\"text-align:center; padding: 20px;\" b-mfpiuy0uml><div style=\"margin: 20px;\" id=\"loading\" b-mfpiuy0uml></div></div>\r\n                                    ");
            __builder3.AddMarkupContent(808, "<div style=\"text-align: center\" b-mfpiuy0uml>\r\n                                        Creating invoices in Quickbooks...\r\n                                    </div>");
        }

        // Shown both during and after creation, so each invoice appears as soon as its hub message
        // arrives.
        if (_invoicesCreatedHubMessageModels is not null && _invoicesCreatedHubMessageModels.Count > 0)
        {
            __builder3.OpenElement(809, "div");
            __builder3.AddAttribute(810, "style", "text-align: left; padding: 20px; ; max-height: 600px; overflow-y: auto;");
            __builder3.AddAttribute(811, "class", "small text-success");
            __builder3.AddAttribute(812, "b-mfpiuy0uml");

            foreach (var invoiceModel in _invoicesCreatedHubMessageModels)
            {
                __builder3.OpenElement(813, "div");
                __builder3.AddAttribute(814, "style", "font-weight: bold; padding-top: 6px;");
                __builder3.AddAttribute(815, "b-mfpiuy0uml");
                // "C" formats with the current culture's currency. For example, 1250.5 under en-US
                // becomes "$1,250.50". A null InvoiceTotal interpolates as empty text.
                __builder3.AddContent(816, $"Invoice {invoiceModel.InvoiceNumber} for {invoiceModel.InvoiceTotal?.ToString("C")} created for {invoiceModel.ClientName}");
                __builder3.CloseElement();
            }
            __builder3.CloseElement();
        }

        // The Close button appears only after completion, so the modal can't be dismissed from
        // inside while creation is in progress.
        if (_invoiceCreationComplete)
        {
            __builder3.OpenElement(817, "div");
            __builder3.AddAttribute(818, "style", "padding: 20px");
            __builder3.AddAttribute(819, "class", "w-100");
            __builder3.AddAttribute(820, "b-mfpiuy0uml");
            __builder3.OpenComponent<HxButton>(821);
            __builder3.AddComponentParameter(822, "Color", ((Havit.Blazor.Components.Web.Bootstrap.ThemeColor?)(ThemeColor.Primary)));
            __builder3.AddComponentParameter(823, "CssClass", "w-100");
            __builder3.AddComponentParameter(824, "Text", "Close");
            __builder3.AddComponentParameter(825, "OnClick", ((Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _qbModal.HideAsync()))));
            __builder3.CloseComponent();
            __builder3.CloseElement();
        }
    }
    
    /// <summary>
    /// Does the same as the hub callback, so code outside the connection can add a result and
    /// trigger a re-render. The InvokeAsync task is not awaited.
    /// </summary>
    private void AddInvoiceCreationContent(QuickbooksClientInvoicesCreatedHubMessageModel model)
    {
        _invoicesCreatedHubMessageModels ??= [];
        _invoicesCreatedHubMessageModels.Add(model);
        InvokeAsync(StateHasChanged);
    }
}
