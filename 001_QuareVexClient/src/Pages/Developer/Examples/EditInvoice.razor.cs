/*
 * Shows one invoice for editing in the browser: the header fields sit in a validated form, with
 * its items and totals below, then its payments, side panels to add an item or a payment, and
 * confirmation dialogs to delete either. OnInitializedAsync loads the invoice view model for the
 * route's InvoiceId. Only if that model exists does it load six lists in parallel, prepare a draft
 * item and build the EditContext that the header form binds to. Each add or delete calls the
 * invoice service and reports the result through the messenger. It then reloads the view model and
 * the affected lists and rebuilds the EditContext, because the reloaded Invoice is a new object.
 * The markup is built by hand with fixed sequence numbers, and the modals and side panels are
 * reached through component references captured while rendering.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Examples;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Developer.Examples;

/// <summary>
/// Page component for one invoice, reachable only by an authorized user at a route whose last
/// segment becomes InvoiceId. It renders inside MainLayout and runs interactively in WebAssembly
/// through the nested render mode attribute below.
/// </summary>
[Authorize]
[Layout(typeof(QuareVex.Client.Layouts.MainLayout))]
[Route("/Developer/Examples/EditInvoice/{InvoiceId}")]
[EditInvoice.WebAssemblyRenderModeAttribute]
public class EditInvoice : ComponentBase
{
    /// <summary>
    /// Injected services. CustomerService and InvoicesService do every remote call on this page.
    /// MessengerService shows the success and error messages, and NavigationManager handles the
    /// move to the report page.
    /// </summary>
    [Inject] private Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private QuareVex.Client.Services.Api.Examples.EX_CustomerService CustomerService { get; set; }
    [Inject] private QuareVex.Client.Services.Api.Examples.EX_InvoiceService InvoicesService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Taken from the route segment and passed unchanged to every service call that loads or
    /// reloads data for this invoice.
    /// </summary>
    [Parameter]
    public string InvoiceId { get; set; }

    /// <summary>
    /// Side panel references filled by AddComponentReferenceCapture during rendering. They stay
    /// null until the first render has finished, so the show and hide methods below only work after
    /// that.
    /// </summary>
    HxOffcanvas ocAddItem { get; set; }
    HxOffcanvas ocAddPayment { get; set; }

    /// <summary>
    /// Null until BuildInvoiceView has finished, and null for good when the service returns nothing
    /// for InvoiceId. Every render section that reads it is guarded by a null check. Reloads
    /// replace the whole object, Invoice included.
    /// </summary>
    private EX_InvoiceReportViewModel _invoiceViewModel { get; set; }
    /// <summary>
    /// Each list stays null until its load has returned. While a list is null the matching select
    /// shows its NullDataText, or the table is skipped.
    /// </summary>
    private List<EX_Customer>? _customers { get; set; }
    private List<EX_InvoiceItem>? _invoiceItems { get; set; }
    private List<EX_InvoicePaymentMethod>? _invoicePaymentMethods { get; set; }
    /// <summary>
    /// Draft item bound to the add item form. It gets a new instance with a fresh Id after each add
    /// attempt, so the form starts empty.
    /// </summary>
    private EX_InvoiceItem? _newInvoiceItem { get; set; }
    /// <summary>
    /// Item chosen in the table, kept between opening the confirm dialog and pressing Delete. It is
    /// cleared after every delete attempt.
    /// </summary>
    private EX_InvoiceItem? _invoiceItemToDelete { get; set; }
    private List<EX_InvoiceStatus>? _invoiceStatuses { get; set; }
    private List<EX_InvoiceTerm>? _invoiceTerms { get; set; }
    /// <summary>
    /// Draft payment bound to the add payment form. ShowAddPayment replaces it each time the panel
    /// is opened.
    /// </summary>
    private EX_InvoicePayment? _newPayment { get; set; }
    private List<EX_InvoicePayment>? _invoicePayments { get; set; }
    /// <summary>
    /// Modal references set through the capture callbacks passed to RenderDeleteModal. They are
    /// usable only after the first render.
    /// </summary>
    private HxModal deleteItemModal { get; set; }
    private HxModal deletePaymentModal { get; set; }
    /// <summary>
    /// Payment chosen for deletion. It is set before the confirm dialog opens and cleared after
    /// every delete attempt.
    /// </summary>
    private EX_InvoicePayment? _invoicePaymentToDelete { get; set; }
    /// <summary>
    /// Context over _invoiceViewModel.Invoice that the header form is given directly.
    /// ResetInvoiceContext replaces it whenever Invoice is replaced, so validation and the field
    /// handler track the object that is actually shown.
    /// </summary>
    private EditContext invoiceContext { get; set; }

    /// <summary>
    /// Loading happens once per component instance. Parameters set again on the same instance do
    /// not trigger a reload.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await BuildInvoiceView();
    }



    /// <summary>
    /// Loads the view model first, because the draft item and the EditContext both need Invoice. It
    /// then loads every list this page shows and resets the drafts and the context.
    /// AddInvoicePayment also uses it as a full refresh.
    /// </summary>
    private async Task BuildInvoiceView()
    {
        // Blazor re-renders after this await, and the render checks against null keep the
        // breadcrumb and cards hidden until the model is present.
        _invoiceViewModel = await InvoicesService.GetInvoiceViewModel(InvoiceId);

        // When no invoice is found, the lists, draft item and context are left unset, and the page
        // shows only its outer layout, dialogs and panels.
        if (_invoiceViewModel is null)
            return;

        // The six loads run at the same time, and each writes only its own field, so they do not
        // interfere. If any load throws, WhenAll rethrows, and the draft item and context below
        // are not set.
        await Task.WhenAll(
            LoadCustomers(),
            LoadInvoiceItems(),
            LoadInvoiceStatuses(),
            LoadInvoiceTerms(),
            LoadInvoicePaymentMethods(),
            LoadInvoicePayments()
        );

        // The item Id is made here in the client as a new GUID. InvoiceId ties the item to the
        // loaded invoice, and Discount starts at 0 rather than null.
        _newInvoiceItem = new EX_InvoiceItem
        {
            Id = Guid.NewGuid().ToString(),
            InvoiceId = _invoiceViewModel.Invoice?.Id,
            Discount = 0,
            IsActive = true
        };

        // The form is bound to the Invoice object itself, so edits change
        // _invoiceViewModel.Invoice directly and nothing is copied back on save. A new EditContext
        // is made on every rebuild. The field handler is attached to that new context, and the
        // EditForm picks up the new instance on the next render.
        ResetInvoiceContext();
    }

    /// <summary>
    /// Fills the Customer select, with FullName as the shown text and Id as the value.
    /// </summary>
    private async Task LoadCustomers()
    {
        _customers = await CustomerService.GetCustomers();
    }

    /// <summary>
    /// Fills the items table. AddInvoiceItem and DeleteInvoiceItem also reload this list after a
    /// successful call.
    /// </summary>
    private async Task LoadInvoiceItems()
    {
        _invoiceItems = await InvoicesService.GetInvoiceItemsByInvoiceId(InvoiceId);
    }

    /// <summary>
    /// Fills the Status select, which binds InvoiceStatusId.
    /// </summary>
    private async Task LoadInvoiceStatuses()
    {
        _invoiceStatuses = await InvoicesService.GetActiveInvoiceStatuses();
    }

    /// <summary>
    /// Fills the Terms select. EditContext_OnFieldChanged also looks up terms here to get
    /// NumberOfDays.
    /// </summary>
    private async Task LoadInvoiceTerms()
    {
        _invoiceTerms = await InvoicesService.GetOrgInvoiceTerms();
    }

    /// <summary>
    /// Fills the Method select in the add payment panel.
    /// </summary>
    private async Task LoadInvoicePaymentMethods()
    {
        _invoicePaymentMethods = await InvoicesService.GetInvoicePaymentMethods();
    }

    /// <summary>
    /// Fills the payments table, which shows a message instead when this list is null or empty.
    /// </summary>
    private async Task LoadInvoicePayments()
    {
        _invoicePayments = await InvoicesService.GetInvoicePayments(InvoiceId);
    }

    /// <summary>
    /// Runs for every field change reported by invoiceContext. Only InvoiceTermId has an effect:
    /// DueDate becomes InvoiceDate plus the chosen term's NumberOfDays. For example, an invoice
    /// dated day D with a term of 30 days gets a due date of D + 30. The bound input writes the new
    /// value to Invoice before the context raises this event, so the lookup sees the new term id.
    /// </summary>
    private void EditContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
    {
        // Writes the changed field's name to the browser console on every edit.
        Console.WriteLine(e.FieldIdentifier.FieldName);

        if (e.FieldIdentifier.FieldName == "InvoiceTermId")
        {
            // When no term has the selected id, as after choosing the null option, the lookup
            // gives null and DueDate keeps its value.
            var invoiceTerm = _invoiceTerms?.FirstOrDefault(x => x.Id == _invoiceViewModel.Invoice?.InvoiceTermId);

            // If InvoiceDate is null, the null-conditional AddDays gives null, so DueDate is
            // cleared rather than left as it was.
            if (invoiceTerm is not null && _invoiceViewModel.Invoice is not null)
                _invoiceViewModel.Invoice.DueDate = _invoiceViewModel.Invoice.InvoiceDate?.AddDays((double)invoiceTerm?.NumberOfDays);
        }
    }

    /// <summary>
    /// Reached only through OnValidSubmit, so the DataAnnotations rules on Invoice have already
    /// passed. The object sent is the one the form edits, so no copy is needed. The view model is
    /// not reloaded here, and the totals stay as last loaded.
    /// </summary>
    private async Task SaveInvoice()
    {
        var response = await InvoicesService.UpdateInvoice(_invoiceViewModel.Invoice);

        // Only a 200 OK counts as success. Every other status, including other 2xx codes, shows
        // the error message.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            Console.WriteLine("Invoice updated successfully");

            MessengerService.AddInformation("Invoice successfully updated!");
        }
        else
        {
            Console.WriteLine("Error updating invoice");

            MessengerService.AddError("Error updating invoice");
        }
    }

    /// <summary>
    /// Runs on valid submit of the add item panel. The order matters: the reload and context reset
    /// must finish before the draft is replaced, because the new draft takes its InvoiceId from the
    /// reloaded Invoice.
    /// </summary>
    private async Task AddInvoiceItem()
    {
        var response = await InvoicesService.CreateInvoiceItem(_newInvoiceItem);

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Reloaded so that Subtotal, Discount, Tax and Total reflect the new item. This
            // replaces Invoice with a new object.
            _invoiceViewModel = await InvoicesService.GetInvoiceViewModel(InvoiceId);
            _invoiceItems = await InvoicesService.GetInvoiceItemsByInvoiceId(InvoiceId);
            // The old context still points at the old Invoice object, which the form no longer
            // shows, so it is rebuilt here.
            ResetInvoiceContext();

            MessengerService.AddInformation("Invoice item added successfully");
        }
        else
        {
            MessengerService.AddError("Error adding invoice item");
        }

        // The draft is replaced whether or not the call succeeded, so anything typed is cleared in
        // both cases.
        _newInvoiceItem = new EX_InvoiceItem
        {
            Id = Guid.NewGuid().ToString(),
            InvoiceId = _invoiceViewModel.Invoice?.Id,
            IsActive = true,
            Discount = 0
        };


        // The panel is hidden after both success and failure. The messenger message is the only
        // sign of the outcome.
        await AddItemHandleHide();
    }

    /// <summary>
    /// Storing the item before opening the dialog is required, because the dialog's Delete button
    /// calls DeleteInvoiceItem, which reads this field.
    /// </summary>
    public async Task ShowConfirmItemDelete(EX_InvoiceItem invoiceItem)
    {
        _invoiceItemToDelete = invoiceItem;

        await HandleDeleteItemShowClick();
    }

    /// <summary>
    /// Runs from the Delete button in the item dialog. It does nothing if no item was chosen, and
    /// otherwise deletes by Id and then refreshes the totals and item list on success.
    /// </summary>
    public async Task DeleteInvoiceItem()
    {
        if (_invoiceItemToDelete is null)
            return;

        var response = await InvoicesService.DeleteInvoiceItem(_invoiceItemToDelete.Id);

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            _invoiceViewModel = await InvoicesService.GetInvoiceViewModel(InvoiceId);
            _invoiceItems = await InvoicesService.GetInvoiceItemsByInvoiceId(InvoiceId);
            // Needed because the reload above replaced Invoice. Without it the header form would
            // validate and watch a stale object.
            ResetInvoiceContext();

            MessengerService.AddInformation("Invoice item deleted successfully");
        }
        else
        {
            MessengerService.AddError("Error deleting invoice item");
        }

        // Cleared after both success and failure, so a second press cannot delete the same item
        // again.
        _invoiceItemToDelete = null;

        await HandleDeleteItemHideClick();
    }

    /// <summary>
    /// EditContext throws when given a null model, so this method needs Invoice to be set whenever
    /// the view model is. The new context takes effect on the next render, where it is passed to
    /// the header EditForm, which then starts with fresh validation state.
    /// </summary>
    private void ResetInvoiceContext()
    {
        if (_invoiceViewModel is null)
            return;

        invoiceContext = new EditContext(_invoiceViewModel.Invoice);
        // The term to due date rule lives in this handler. Any code that creates a context some
        // other way must attach it again.
        invoiceContext.OnFieldChanged += EditContext_OnFieldChanged;
    }

    /// <summary>
    /// Both the Print and Email buttons call this with the current Invoice Id and leave the page
    /// for the report route.
    /// </summary>
    private async Task ViewInvoiceReport(string invoiceId)
    {
        NavigationManager.NavigateTo($"/Developer/Examples/InvoiceReport/{invoiceId}");
    }

    /// <summary>
    /// Opens the add item panel. ocAddItem is set only once the panel has been rendered.
    /// </summary>
    private async Task AddItemHandleOpen()
    {
        await ocAddItem.ShowAsync();
    }

    private async Task AddItemHandleHide()
    {
        await ocAddItem.HideAsync();
    }

    /// <summary>
    /// Passed as OnClosed to both side panels. It does nothing, so closing a panel leaves its draft
    /// as it was.
    /// </summary>
    private void HandleOffcanvasClosed()
    {

    }


    /// <summary>
    /// Thin wrappers over the captured modal references, used by the confirm methods and the
    /// dialogs' Cancel buttons.
    /// </summary>
    private async Task HandleDeleteItemShowClick()
    {
        await deleteItemModal.ShowAsync();
    }

    private async Task HandleDeleteItemHideClick()
    {
        await deleteItemModal.HideAsync();
    }

    private async Task HandleDeletePaymentShowClick()
    {
        await deletePaymentModal.ShowAsync();
    }

    private async Task HandleDeletePaymentHideClick()
    {
        await deletePaymentModal.HideAsync();
    }

    /// <summary>
    /// A fresh draft is made each time the panel opens, so earlier input is discarded. It gets a
    /// new GUID Id, the current invoice's Id, and the current UTC time as the default date.
    /// </summary>
    private async Task ShowAddPayment()
    {
        _newPayment = new EX_InvoicePayment()
        {
            Id = Guid.NewGuid().ToString(),
            InvoiceId = _invoiceViewModel.Invoice?.Id,
            IsActive = true,
            PaymentDateUtc = DateTime.UtcNow,
        };

        await AddPaymentHandleOpen();
    }

    /// <summary>
    /// Runs on valid submit of the add payment panel. After the call it hides the panel and runs
    /// BuildInvoiceView. That full rebuild, done after both success and failure, reloads the view
    /// model, the payments table and every list, and also renews the draft item and the
    /// EditContext.
    /// </summary>
    private async Task AddInvoicePayment()
    {
        var response = await InvoicesService.CreateInvoicePayment(_newPayment);

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // BuildInvoiceView below loads the view model again anyway, so the page ends up with
            // that later copy.
            _invoiceViewModel = await InvoicesService.GetInvoiceViewModel(InvoiceId);

            MessengerService.AddInformation("Invoice payment added successfully");
        }
        else
        {
            MessengerService.AddError("Error adding invoice payment");
        }

        await AddPaymentHandleHide();

        await BuildInvoiceView();

    }

    /// <summary>
    /// Opens the add payment panel through the captured reference. ShowAddPayment calls it after
    /// preparing the draft.
    /// </summary>
    private async Task AddPaymentHandleOpen()
    {
        await ocAddPayment.ShowAsync();
    }

    private async Task AddPaymentHandleHide()
    {
        await ocAddPayment.HideAsync();
    }

    /// <summary>
    /// Runs from the Delete button in the payment dialog. Unlike adding a payment, it reloads only
    /// the view model and the payments list, then rebuilds the context for the new Invoice.
    /// </summary>
    public async Task DeleteInvoicePayment()
    {
        if (_invoicePaymentToDelete is null)
            return;

        var response = await InvoicesService.DeleteInvoicePayment(_invoicePaymentToDelete.Id);

        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            _invoiceViewModel = await InvoicesService.GetInvoiceViewModel(InvoiceId);
            _invoicePayments = await InvoicesService.GetInvoicePayments(InvoiceId);
            ResetInvoiceContext();

            MessengerService.AddInformation("Invoice payment deleted successfully");
        }
        else
        {
            MessengerService.AddError("Error deleting invoice payment");
        }

        // Cleared after both outcomes, then the dialog is closed.
        _invoicePaymentToDelete = null;

        await HandleDeletePaymentHideClick();
    }

    /// <summary>
    /// Same pattern as items: the choice is stored first, because DeleteInvoicePayment reads it
    /// when Delete is pressed.
    /// </summary>
    public async Task ShowConfirmPaymentDelete(EX_InvoicePayment invoicePayment)
    {
        _invoicePaymentToDelete = invoicePayment;

        await HandleDeletePaymentShowClick();
    }

    /// <summary>
    /// Wraps the whole page in TelerikLayout by passing RenderPage as its ChildContent fragment.
    /// Sequence numbers 0 and 1 belong to this frame only, because RenderPage builds a separate
    /// fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<QuareVex.Client.Layouts.TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPage);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds two centered rows, one for the breadcrumb and one for the three cards, then the two
    /// delete dialogs and the two side panels. The dialogs and panels are rendered even when the
    /// view model is null. Sequence numbers rise through the helpers in source order, from 25 for
    /// the invoice card to 493 for the last panel, and must stay fixed per call site so Blazor's
    /// diff matches frames between renders.
    /// </summary>
    private void RenderPage(RenderTreeBuilder page)
    {
        page.OpenElement(2, "div");
        page.AddAttribute(3, "class", "row");
        page.AddMarkupContent(4, "<div class=\"col-md-1\"></div>");
        page.OpenElement(5, "div");
        page.AddAttribute(6, "class", "col-md-10");
        if (_invoiceViewModel is not null)
        {
            page.OpenComponent<HxBreadcrumb>(7);
            page.AddComponentParameter(8, "Divider", ">");
            // The last crumb is marked Active and shows the invoice number. Its href of "#" keeps
            // it on this page.
            page.AddAttribute(9, "ChildContent", (RenderFragment)(crumbs =>
            {
                crumbs.OpenComponent<HxBreadcrumbItem>(10);
                crumbs.AddComponentParameter(11, "Href", "/Developer/Examples/Invoices");
                crumbs.AddComponentParameter(12, "Text", "Invoices");
                crumbs.CloseComponent();
                crumbs.OpenComponent<HxBreadcrumbItem>(14);
                crumbs.AddComponentParameter(15, "Href", "#");
                crumbs.AddComponentParameter(16, "Text", _invoiceViewModel?.Invoice?.InvoiceNumber);
                crumbs.AddComponentParameter(17, "Active", true);
                crumbs.CloseComponent();
            }));
            page.CloseComponent();
        }
        page.CloseElement();
        page.AddMarkupContent(18, "<div class=\"col-md-1\"></div>");
        page.CloseElement();

        page.OpenElement(20, "div");
        page.AddAttribute(21, "class", "row");
        page.AddMarkupContent(22, "<div class=\"col-md-1\"></div>");
        page.OpenElement(23, "div");
        page.AddAttribute(24, "class", "col-md-10");
        // The cards all read _invoiceViewModel without further checks, so this guard is what keeps
        // them from running before the model loads.
        if (_invoiceViewModel is not null)
        {
            RenderInvoiceCard(page);
            RenderItemsCard(page);
            RenderPaymentsCard(page);
        }
        page.CloseElement();
        // Sequence 283 comes after the last number used inside RenderPaymentsCard, 282, so the
        // numbers stay unique in this frame.
        page.AddMarkupContent(283, "<div class=\"col-md-1\"></div>");
        page.CloseElement();

        // Each dialog takes six numbers from its base: 285 to 290 here and 302 to 307 below. For
        // example, with base 285, Title is 286, Centered 287, BodyTemplate 288, FooterTemplate 289
        // and the reference capture 290. The lambda stores the created HxModal into
        // deleteItemModal.
        RenderDeleteModal(page, 285, "Delete Item", "Are you sure you want to delete this item?",
            HandleDeleteItemHideClick, DeleteInvoiceItem, modal => deleteItemModal = modal);
        RenderDeleteModal(page, 302, "Delete Payment", "Are you sure you want to delete this payment?",
            HandleDeletePaymentHideClick, DeleteInvoicePayment, modal => deletePaymentModal = modal);

        // The panels come last. Their reference captures fill ocAddItem and ocAddPayment, which
        // the header buttons and submit handlers rely on.
        RenderAddItemOffcanvas(page);
        RenderAddPaymentOffcanvas(page);
    }

    /// <summary>
    /// Header form card. The header shows the Invoice Id in a tooltip on an info icon. The body is
    /// an EditForm over invoiceContext with six bound fields and three buttons.
    /// </summary>
    private void RenderInvoiceCard(RenderTreeBuilder page)
    {
        page.OpenComponent<HxCard>(25);
        page.AddAttribute(26, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(27, "div");
            header.AddAttribute(28, "class", "d-flex w-100 justify-content-between");
            header.OpenElement(29, "div");
            header.AddMarkupContent(30, "<strong>Edit Invoice</strong>");
            header.OpenComponent<HxTooltip>(31);
            header.AddComponentParameter(32, "Text", _invoiceViewModel.Invoice?.Id);
            header.AddComponentParameter(33, "Placement", TooltipPlacement.Right);
            header.AddAttribute(34, "ChildContent", (RenderFragment)(tip =>
            {
                tip.OpenComponent<HxIcon>(35);
                tip.AddComponentParameter(36, "Icon", BootstrapIcon.InfoCircle);
                tip.CloseComponent();
            }));
            header.CloseComponent();
            header.CloseElement();
            header.CloseElement();
        }));
        page.AddAttribute(37, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<EditForm>(38);
            // The form is given the context instance itself, not a Model. It therefore uses
            // whatever ResetInvoiceContext last built, and it switches to a new one on the render
            // after a reset.
            body.AddComponentParameter(39, "EditContext", invoiceContext);
            // Validation runs first, and SaveInvoice is called only when it passes.
            body.AddComponentParameter(40, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveInvoice));
            // The context argument is not read. Each input binds through closures that read
            // _invoiceViewModel.Invoice at render time.
            body.AddAttribute(41, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(42);
                form.CloseComponent();

                form.OpenElement(44, "div");
                form.AddAttribute(45, "class", "row");

                form.OpenElement(46, "div");
                form.AddAttribute(47, "class", "col-md");
                form.OpenComponent<HxInputText>(48);
                form.AddComponentParameter(49, "Label", "Invoice Number");
                // Value, ValueChanged and ValueExpression together make up a two-way binding.
                // ValueExpression gives the input its FieldIdentifier (Invoice, "InvoiceNumber"),
                // which links validation messages and field change events to invoiceContext. That
                // link holds only while the context's model is this same Invoice object.
                form.AddComponentParameter(50, "Value", _invoiceViewModel.Invoice.InvoiceNumber);
                form.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _invoiceViewModel.Invoice.InvoiceNumber = value));
                form.AddComponentParameter(52, "ValueExpression", (Expression<Func<string>>)(() => _invoiceViewModel.Invoice.InvoiceNumber));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(54, "div");
                form.AddAttribute(55, "class", "col-md");
                form.OpenComponent<HxInputDate<DateTime?>>(56);
                form.AddComponentParameter(57, "Label", "Invoice Date");
                // Changing InvoiceDate does not recompute DueDate. Only a change of Terms does.
                form.AddComponentParameter(58, "Value", _invoiceViewModel.Invoice.InvoiceDate);
                form.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _invoiceViewModel.Invoice.InvoiceDate = value));
                form.AddComponentParameter(60, "ValueExpression", (Expression<Func<DateTime?>>)(() => _invoiceViewModel.Invoice.InvoiceDate));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(62, "div");
                form.AddAttribute(63, "class", "col-md");
                form.OpenComponent<HxInputDate<DateTime?>>(64);
                form.AddComponentParameter(65, "Label", "Due Date");
                form.AddComponentParameter(66, "Value", _invoiceViewModel.Invoice.DueDate);
                form.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _invoiceViewModel.Invoice.DueDate = value));
                form.AddComponentParameter(68, "ValueExpression", (Expression<Func<DateTime?>>)(() => _invoiceViewModel.Invoice.DueDate));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(70, "div");
                form.AddAttribute(71, "class", "col-md");
                form.OpenComponent<HxSelect<string, EX_Customer>>(72);
                form.AddComponentParameter(73, "Label", "Customer");
                // Data stays null until LoadCustomers returns, and the select shows NullDataText
                // until then. AutoSort off keeps the order the service returned.
                form.AddComponentParameter(74, "Data", (IEnumerable<EX_Customer>)_customers);
                form.AddComponentParameter(75, "AutoSort", false);
                form.AddComponentParameter(76, "TextSelector", new Func<EX_Customer, string>(p => p.FullName));
                form.AddComponentParameter(77, "ValueSelector", new Func<EX_Customer, string>(p => p.Id));
                // Nullable adds a first option labelled by NullText. Choosing it sets CustomerId
                // to null.
                form.AddComponentParameter(78, "Nullable", (bool?)true);
                form.AddComponentParameter(79, "NullText", "Please select a customer...");
                form.AddComponentParameter(80, "NullDataText", "Loading customers...");
                form.AddComponentParameter(81, "Value", _invoiceViewModel.Invoice.CustomerId);
                form.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _invoiceViewModel.Invoice.CustomerId = value));
                form.AddComponentParameter(83, "ValueExpression", (Expression<Func<string>>)(() => _invoiceViewModel.Invoice.CustomerId));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(85, "div");
                form.AddAttribute(86, "class", "col-md");
                form.OpenComponent<HxSelect<string, EX_InvoiceStatus>>(87);
                form.AddComponentParameter(88, "Label", "Status");
                form.AddComponentParameter(89, "Data", (IEnumerable<EX_InvoiceStatus>)_invoiceStatuses);
                form.AddComponentParameter(90, "AutoSort", false);
                form.AddComponentParameter(91, "TextSelector", new Func<EX_InvoiceStatus, string>(p => p.Name));
                form.AddComponentParameter(92, "ValueSelector", new Func<EX_InvoiceStatus, string>(p => p.Id));
                form.AddComponentParameter(93, "Nullable", (bool?)true);
                form.AddComponentParameter(94, "NullText", "Status...");
                form.AddComponentParameter(95, "NullDataText", "Loading statuses...");
                form.AddComponentParameter(96, "Value", _invoiceViewModel.Invoice.InvoiceStatusId);
                form.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _invoiceViewModel.Invoice.InvoiceStatusId = value));
                form.AddComponentParameter(98, "ValueExpression", (Expression<Func<string>>)(() => _invoiceViewModel.Invoice.InvoiceStatusId));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(100, "div");
                form.AddAttribute(101, "class", "col-md");
                form.OpenComponent<HxSelect<string, EX_InvoiceTerm>>(102);
                form.AddComponentParameter(103, "Label", "Terms");
                form.AddComponentParameter(104, "Data", (IEnumerable<EX_InvoiceTerm>)_invoiceTerms);
                form.AddComponentParameter(105, "AutoSort", false);
                form.AddComponentParameter(106, "TextSelector", new Func<EX_InvoiceTerm, string>(p => p.Name));
                form.AddComponentParameter(107, "ValueSelector", new Func<EX_InvoiceTerm, string>(p => p.Id));
                form.AddComponentParameter(108, "Nullable", (bool?)true);
                form.AddComponentParameter(109, "NullText", "Terms...");
                form.AddComponentParameter(110, "NullDataText", "Loading terms...");
                // Changing this value raises the InvoiceTermId field change that
                // EditContext_OnFieldChanged uses to set DueDate. The Due Date input then shows
                // the new value on the next render.
                form.AddComponentParameter(111, "Value", _invoiceViewModel.Invoice.InvoiceTermId);
                form.AddComponentParameter(112, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _invoiceViewModel.Invoice.InvoiceTermId = value));
                form.AddComponentParameter(113, "ValueExpression", (Expression<Func<string>>)(() => _invoiceViewModel.Invoice.InvoiceTermId));
                form.CloseComponent();
                form.CloseElement();

                form.CloseElement();

                form.OpenElement(115, "div");
                form.AddAttribute(116, "class", "row");
                form.OpenElement(117, "div");
                form.AddAttribute(118, "class", "d-flex");

                // Submits the form, which runs DataAnnotations validation and then SaveInvoice.
                form.OpenComponent<HxSubmit>(119);
                form.AddComponentParameter(120, "Icon", BootstrapIcon.Save2);
                form.AddComponentParameter(121, "Text", "Update");
                form.AddComponentParameter(122, "Color", ThemeColor.Primary);
                form.CloseComponent();

                form.OpenComponent<HxButton>(124);
                form.AddComponentParameter(125, "Icon", BootstrapIcon.Printer);
                form.AddComponentParameter(126, "style", "margin-left: 8px;");
                form.AddComponentParameter(127, "Color", ThemeColor.Success);
                form.AddComponentParameter(128, "Text", "Print");
                // Both buttons open the report page for the current invoice. The Email button
                // calls the same handler as Print.
                form.AddComponentParameter(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewInvoiceReport(_invoiceViewModel.Invoice?.Id)));
                form.CloseComponent();

                form.OpenComponent<HxButton>(131);
                form.AddComponentParameter(132, "Icon", BootstrapIcon.Send);
                form.AddComponentParameter(133, "style", "margin-left: 8px;");
                form.AddComponentParameter(134, "Color", ThemeColor.Secondary);
                form.AddComponentParameter(135, "Text", "Email");
                form.AddComponentParameter(136, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewInvoiceReport(_invoiceViewModel.Invoice?.Id)));
                form.CloseComponent();

                form.CloseElement();
                form.CloseElement();
            }));
            body.CloseComponent();
        }));
        page.CloseComponent();
    }

    /// <summary>
    /// Items card. The header button opens the add item panel. The body is the item table plus a
    /// totals block. Every figure is read from the loaded items and view model and none is computed
    /// here, so the figures change only when those are reloaded.
    /// </summary>
    private void RenderItemsCard(RenderTreeBuilder page)
    {
        page.OpenComponent<HxCard>(138);
        page.AddComponentParameter(139, "style", "margin-top: 20px;");
        page.AddAttribute(140, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(141, "div");
            header.AddAttribute(142, "class", "d-flex w-100 justify-content-between");
            header.AddMarkupContent(143, "<div><strong>Items</strong></div>");
            header.OpenComponent<HxButton>(144);
            header.AddComponentParameter(145, "Icon", BootstrapIcon.PlusCircle);
            header.AddComponentParameter(146, "Color", ThemeColor.Success);
            header.AddComponentParameter(147, "Text", "Add New Item");
            header.AddComponentParameter(148, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItemHandleOpen));
            header.AddComponentParameter(149, "Size", ButtonSize.Small);
            header.CloseComponent();
            header.CloseElement();
        }));
        page.AddAttribute(150, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(151, "div");
            body.AddAttribute(152, "class", "row");
            body.OpenElement(153, "div");
            body.AddAttribute(154, "class", "col-md");
            // The table is skipped while items are loading. An empty list still renders the header
            // row with no body rows.
            if (_invoiceItems is not null)
            {
                body.OpenElement(155, "table");
                body.AddAttribute(156, "class", "table table-borderless table-striped table-sm");
                body.AddMarkupContent(157, "<thead><tr><th>SKU</th>"
                    + "<th>Description</th>"
                    + "<th style=\"text-align: right;\">Quantity</th>"
                    + "<th style=\"text-align: right;\">Price</th>"
                    + "<th style=\"text-align: right;\">Item Total</th>"
                    + "<th style=\"text-align: right;\">Discount</th>"
                    + "<th style=\"text-align: right;\">Amount</th>"
                    + "<th></th></tr></thead>");
                body.OpenElement(158, "tbody");
                // Every row reuses the same sequence numbers and no key is set, so rows are
                // matched by position when the list changes.
                foreach (var ii in _invoiceItems)
                {
                    body.OpenElement(159, "tr");

                    body.OpenElement(160, "td");
                    body.AddContent(161, ii.SKU);
                    body.CloseElement();

                    body.OpenElement(163, "td");
                    body.AddContent(164, ii.Description);
                    body.CloseElement();

                    body.OpenElement(166, "td");
                    body.AddAttribute(167, "style", "text-align: right;");
                    body.AddContent(168, ii.Quantity);
                    body.CloseElement();

                    body.OpenElement(170, "td");
                    body.AddAttribute(171, "style", "text-align: right;");
                    // "C" formats with the current culture's currency format; under en-US, 12.5
                    // shows as $12.50.
                    body.AddContent(172, ii.UnitPrice.ToString("C"));
                    body.CloseElement();

                    body.OpenElement(174, "td");
                    body.AddAttribute(175, "style", "text-align: right;");
                    body.AddContent(176, ii.ItemTotal.ToString("C"));
                    body.CloseElement();

                    body.OpenElement(178, "td");
                    body.AddAttribute(179, "style", "text-align: right;");
                    body.AddContent(180, "(");
                    // Shown in parentheses as a deduction. A null Discount adds no content, so the
                    // cell shows "()"; under en-US, 5 shows as ($5.00).
                    body.AddContent(181, ii.Discount?.ToString("C"));
                    body.AddContent(182, ")");
                    body.CloseElement();

                    body.OpenElement(184, "td");
                    body.AddAttribute(185, "style", "text-align: right;");
                    // Amount and ItemTotal come from the item as loaded and are not derived from
                    // Quantity, UnitPrice or Discount here.
                    body.AddContent(186, ii.Amount.ToString("C"));
                    body.CloseElement();

                    body.OpenElement(188, "th");
                    body.OpenComponent<HxTooltip>(189);
                    body.AddComponentParameter(190, "Text", "Delete this item");
                    body.AddAttribute(191, "ChildContent", (RenderFragment)(tip =>
                    {
                        tip.OpenComponent<HxIcon>(192);
                        tip.AddComponentParameter(193, "Icon", BootstrapIcon.Trash);
                        tip.AddComponentParameter(194, "style", "cursor: pointer;");
                        // Each foreach iteration has its own ii, so every icon's lambda opens the
                        // dialog for its own row.
                        tip.AddComponentParameter(195, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowConfirmItemDelete(ii)));
                        tip.CloseComponent();
                    }));
                    body.CloseComponent();
                    body.CloseElement();

                    body.CloseElement();
                }
                body.CloseElement();
                body.CloseElement();
            }
            body.CloseElement();
            body.CloseElement();

            body.OpenElement(197, "div");
            body.AddAttribute(198, "class", "row");
            body.AddMarkupContent(199, "<div class=\"col-md-8\"></div>");
            body.OpenElement(200, "div");
            body.AddAttribute(201, "class", "col-md-4");

            body.OpenElement(202, "div");
            body.AddAttribute(203, "class", "row");
            body.AddMarkupContent(204, "<div class=\"col-md\" style=\"font-weight: bold;\">\r\n                                    SUBTOTAL:\r\n                                </div>");
            body.OpenElement(205, "div");
            body.AddAttribute(206, "class", "col-md");
            body.AddAttribute(207, "style", "text-align: right; font-weight: bold;");
            // Subtotal, Tax, Payments and Total come from the view model, which the add and delete
            // handlers reload so these lines stay current.
            body.AddContent(208, _invoiceViewModel.Subtotal.ToString("C"));
            body.CloseElement();
            body.CloseElement();

            body.OpenElement(210, "div");
            body.AddAttribute(211, "class", "row");
            body.AddMarkupContent(212, "<div class=\"col-md\">\r\n                                    DISCOUNTS:\r\n                                </div>");
            body.OpenElement(213, "div");
            body.AddAttribute(214, "class", "col-md");
            body.AddAttribute(215, "style", "text-align: right; font-weight: bold;");
            // Concatenation with a null Discount gives "()", the same as an item with no discount.
            body.AddContent(216, "(" + _invoiceViewModel.Discount?.ToString("C") + ")");
            body.CloseElement();
            body.CloseElement();

            body.OpenElement(218, "div");
            body.AddAttribute(219, "class", "row");
            body.AddMarkupContent(220, "<div class=\"col-md\">\r\n                                    TAX:\r\n                                </div>");
            body.OpenElement(221, "div");
            body.AddAttribute(222, "class", "col-md");
            body.AddAttribute(223, "style", "text-align: right; font-weight: bold;");
            body.AddContent(224, _invoiceViewModel.Tax.ToString("C"));
            body.CloseElement();
            body.CloseElement();

            body.OpenElement(226, "div");
            body.AddAttribute(227, "class", "row");
            body.AddMarkupContent(228, "<div class=\"col-md\">\r\n                                    PAYMENTS:\r\n                                </div>");
            body.OpenElement(229, "div");
            body.AddAttribute(230, "class", "col-md");
            body.AddAttribute(231, "style", "text-align: right; font-weight: bold;");
            body.AddContent(232, _invoiceViewModel.Payments.ToString("C"));
            body.CloseElement();
            body.CloseElement();

            body.OpenElement(234, "div");
            body.AddAttribute(235, "class", "row");
            body.AddMarkupContent(236, "<div class=\"col-md\" style=\"font-weight: bold;\">\r\n                                    TOTAL DUE:\r\n                                </div>");
            body.OpenElement(237, "div");
            body.AddAttribute(238, "class", "col-md");
            body.AddAttribute(239, "style", "text-align: right; font-weight: bold;");
            // Labelled TOTAL DUE but shows the view model's Total value as given by the service.
            body.AddContent(240, _invoiceViewModel.Total.ToString("C"));
            body.CloseElement();
            body.CloseElement();

            body.CloseElement();
            body.CloseElement();
        }));
        page.CloseComponent();
    }

    /// <summary>
    /// Payments card. The header button calls ShowAddPayment. The body shows either a no payments
    /// message or a table with one row per payment and a delete icon on each row.
    /// </summary>
    private void RenderPaymentsCard(RenderTreeBuilder page)
    {
        page.OpenComponent<HxCard>(242);
        page.AddComponentParameter(243, "style", "margin-top: 20px;");
        page.AddAttribute(244, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(245, "div");
            header.AddAttribute(246, "class", "d-flex w-100 justify-content-between");
            header.AddMarkupContent(247, "<div><strong>Payments</strong></div>");
            header.OpenComponent<HxButton>(248);
            header.AddComponentParameter(249, "Icon", BootstrapIcon.Cash);
            header.AddComponentParameter(250, "Size", ButtonSize.Small);
            header.AddComponentParameter(251, "style", "margin-left: 8px;");
            header.AddComponentParameter(252, "Color", ThemeColor.Primary);
            header.AddComponentParameter(253, "Text", "Add Payment");
            header.AddComponentParameter(254, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddPayment));
            header.CloseComponent();
            header.CloseElement();
        }));
        page.AddAttribute(255, "BodyTemplate", (RenderFragment)(body =>
        {
            // Returning early is safe here because nothing has been opened yet in this fragment.
            if (_invoicePayments is null || _invoicePayments.Count == 0)
            {
                body.AddMarkupContent(256, "<div style=\"text-align: center\">\r\n                            There are no payments for this invoice.\r\n                        </div>");
                return;
            }

            body.OpenElement(257, "table");
            body.AddAttribute(258, "class", "table table-borderless table-striped table-sm");
            body.AddMarkupContent(259, "<thead><tr><th>Date</th>"
                + "<th>Method</th>"
                + "<th>Conf/Ref#</th>"
                + "<th style=\"text-align: right;\">Amount</th>"
                + "<th></th></tr></thead>");
            body.OpenElement(260, "tbody");
            foreach (var p in _invoicePayments)
            {
                body.OpenElement(261, "tr");

                body.OpenElement(262, "td");
                // ToLocalTime treats a time of Unspecified kind as UTC as well, so a time read
                // back without a kind still converts. "d" gives the culture's short date with no
                // time.
                body.AddContent(263, p.PaymentDateUtc.ToLocalTime().ToString("d"));
                body.CloseElement();

                body.OpenElement(265, "td");
                // A payment with no PaymentMethod loaded shows an empty Method cell.
                body.AddContent(266, p.PaymentMethod?.Name);
                body.CloseElement();

                body.OpenElement(268, "td");
                body.AddContent(269, p.Confirmation);
                body.CloseElement();

                body.OpenElement(271, "td");
                body.AddAttribute(272, "style", "text-align: right;");
                body.AddContent(273, p.Amount.ToString("C"));
                body.CloseElement();

                body.OpenElement(275, "th");
                body.OpenComponent<HxTooltip>(276);
                body.AddComponentParameter(277, "Text", "Delete this payment");
                body.AddAttribute(278, "ChildContent", (RenderFragment)(tip =>
                {
                    tip.OpenComponent<HxIcon>(279);
                    tip.AddComponentParameter(280, "Icon", BootstrapIcon.Trash);
                    tip.AddComponentParameter(281, "style", "cursor: pointer;");
                    // p is a new variable for each iteration, so each icon targets its own
                    // payment.
                    tip.AddComponentParameter(282, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowConfirmPaymentDelete(p)));
                    tip.CloseComponent();
                }));
                body.CloseComponent();
                body.CloseElement();

                body.CloseElement();
            }
            body.CloseElement();
            body.CloseElement();
        }));
        page.CloseComponent();
    }

    /// <summary>
    /// Builds one centered confirm dialog. The sequence parameter and the next five numbers are
    /// used in the caller's frame, so callers must leave that range free. The body and footer are
    /// separate fragments, which lets their sequence numbers restart at 0. capture receives the
    /// created HxModal, so the caller's field holds it for show and hide.
    /// </summary>
    private void RenderDeleteModal(RenderTreeBuilder page, int sequence, string title, string question,
        Func<Task> onCancel, Func<Task> onDelete, Action<HxModal> capture)
    {
        page.OpenComponent<HxModal>(sequence);
        page.AddComponentParameter(sequence + 1, "Title", title);
        page.AddComponentParameter(sequence + 2, "Centered", (bool?)true);
        page.AddAttribute(sequence + 3, "BodyTemplate", (RenderFragment)(body =>
        {
            // The question is added as markup, not as encoded text. Both callers pass fixed plain
            // sentences.
            body.AddMarkupContent(0, "\r\n        " + question + "\r\n    ");
        }));
        page.AddAttribute(sequence + 4, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenComponent<HxButton>(0);
            footer.AddComponentParameter(1, "Text", "Cancel");
            // Cancel only hides the dialog. The pending item or payment field keeps its value
            // until the next confirm replaces it.
            footer.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onCancel));
            footer.AddComponentParameter(3, "Color", ThemeColor.Primary);
            footer.CloseComponent();
            footer.OpenComponent<HxButton>(4);
            footer.AddComponentParameter(5, "Text", "Delete");
            footer.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onDelete));
            footer.AddComponentParameter(7, "Color", ThemeColor.Danger);
            footer.CloseComponent();
        }));
        // The framework calls this after the modal is created. The cast is needed because the
        // capture gives back an object.
        page.AddComponentReferenceCapture(sequence + 5, value => capture((HxModal)value));
        page.CloseComponent();
    }

    /// <summary>
    /// Add item side panel, opening from the end edge with a static backdrop, so a click outside it
    /// does not close it. The form is bound to _newInvoiceItem, and a valid submit calls
    /// AddInvoiceItem. The footer's Close button hides the panel and keeps the draft.
    /// </summary>
    private void RenderAddItemOffcanvas(RenderTreeBuilder page)
    {
        page.OpenComponent<HxOffcanvas>(319);
        page.AddComponentParameter(320, "Placement", OffcanvasPlacement.End);
        page.AddComponentParameter(321, "OnClosed", EventCallback.Factory.Create(this, HandleOffcanvasClosed));
        page.AddComponentParameter(322, "Backdrop", OffcanvasBackdrop.Static);
        page.AddAttribute(323, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddContent(324, "Add Invoice Item");
        }));
        page.AddAttribute(325, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(326, "div");
            body.AddAttribute(327, "class", "row");
            body.OpenElement(328, "div");
            body.AddAttribute(329, "class", "col-md");
            body.OpenComponent<EditForm>(330);
            // Given a Model instead of a context, the EditForm builds its own EditContext. When
            // AddInvoiceItem replaces the draft, the form sees a new Model and starts a fresh
            // context with no old validation messages.
            body.AddComponentParameter(331, "Model", _newInvoiceItem);
            body.AddComponentParameter(332, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddInvoiceItem));
            body.AddAttribute(333, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(334);
                form.CloseComponent();

                form.OpenElement(336, "div");
                form.AddAttribute(337, "class", "row");
                form.OpenElement(338, "div");
                form.AddAttribute(339, "class", "col-md");
                form.OpenComponent<HxInputText>(340);
                form.AddComponentParameter(341, "Label", "Description");
                form.AddComponentParameter(342, "Value", _newInvoiceItem.Description);
                form.AddComponentParameter(343, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newInvoiceItem.Description = value));
                form.AddComponentParameter(344, "ValueExpression", (Expression<Func<string>>)(() => _newInvoiceItem.Description));
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();

                form.OpenElement(346, "div");
                form.AddAttribute(347, "class", "row");

                form.OpenElement(348, "div");
                form.AddAttribute(349, "class", "col-md");
                // Quantity and UnitPrice are non-nullable decimals, while Discount and TaxRate are
                // nullable. The draft starts with Discount at 0, as set where it is created.
                form.OpenComponent<HxInputNumber<decimal>>(350);
                form.AddComponentParameter(351, "Label", "Quantity");
                form.AddComponentParameter(352, "Value", _newInvoiceItem.Quantity);
                form.AddComponentParameter(353, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _newInvoiceItem.Quantity = value));
                form.AddComponentParameter(354, "ValueExpression", (Expression<Func<decimal>>)(() => _newInvoiceItem.Quantity));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(356, "div");
                form.AddAttribute(357, "class", "col-md");
                form.OpenComponent<HxInputNumber<decimal>>(358);
                form.AddComponentParameter(359, "Label", "Unit Price");
                form.AddComponentParameter(360, "Value", _newInvoiceItem.UnitPrice);
                form.AddComponentParameter(361, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _newInvoiceItem.UnitPrice = value));
                form.AddComponentParameter(362, "ValueExpression", (Expression<Func<decimal>>)(() => _newInvoiceItem.UnitPrice));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(364, "div");
                form.AddAttribute(365, "class", "col-md");
                form.OpenComponent<HxInputNumber<decimal?>>(366);
                form.AddComponentParameter(367, "Label", "Discount");
                form.AddComponentParameter(368, "InputGroupStartText", "$");
                form.AddComponentParameter(369, "Value", _newInvoiceItem.Discount);
                form.AddComponentParameter(370, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _newInvoiceItem.Discount = value));
                form.AddComponentParameter(371, "ValueExpression", (Expression<Func<decimal?>>)(() => _newInvoiceItem.Discount));
                form.CloseComponent();
                form.CloseElement();

                form.CloseElement();

                form.OpenElement(373, "div");
                form.AddAttribute(374, "class", "row");

                form.OpenElement(375, "div");
                form.AddAttribute(376, "class", "col-md");
                form.OpenComponent<HxInputText>(377);
                form.AddComponentParameter(378, "Label", "SKU");
                form.AddComponentParameter(379, "Value", _newInvoiceItem.SKU);
                form.AddComponentParameter(380, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newInvoiceItem.SKU = value));
                form.AddComponentParameter(381, "ValueExpression", (Expression<Func<string>>)(() => _newInvoiceItem.SKU));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(383, "div");
                form.AddAttribute(384, "class", "col-md");
                // Toggling the switch calls back into this component, which re-renders and shows
                // or hides the Tax Rate input below.
                form.OpenComponent<HxSwitch>(385);
                form.AddComponentParameter(386, "Label", "Taxable");
                form.AddComponentParameter(387, "Value", _newInvoiceItem.IsTaxable);
                form.AddComponentParameter(388, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _newInvoiceItem.IsTaxable = value));
                form.AddComponentParameter(389, "ValueExpression", (Expression<Func<bool>>)(() => _newInvoiceItem.IsTaxable));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(391, "div");
                form.AddAttribute(392, "class", "col-md");
                // Hiding the input does not clear TaxRate. A value entered before the switch was
                // turned off stays on the draft and is sent with it.
                if (_newInvoiceItem.IsTaxable)
                {
                    form.OpenComponent<HxInputNumber<decimal?>>(393);
                    form.AddComponentParameter(394, "Label", "Tax Rate");
                    form.AddComponentParameter(395, "InputGroupEndText", "%");
                    form.AddComponentParameter(396, "Value", _newInvoiceItem.TaxRate);
                    form.AddComponentParameter(397, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _newInvoiceItem.TaxRate = value));
                    form.AddComponentParameter(398, "ValueExpression", (Expression<Func<decimal?>>)(() => _newInvoiceItem.TaxRate));
                    form.CloseComponent();
                }
                form.CloseElement();

                form.CloseElement();

                form.OpenElement(400, "div");
                form.AddAttribute(401, "class", "row");
                form.OpenElement(402, "div");
                form.AddAttribute(403, "class", "col-md");
                form.OpenElement(404, "div");
                form.AddAttribute(405, "class", "d-grid gap-2");
                // Submits the item form. Validation runs first, then AddInvoiceItem.
                form.OpenComponent<HxSubmit>(406);
                form.AddComponentParameter(407, "Color", ThemeColor.Primary);
                form.AddComponentParameter(408, "CssClass", "btn btn-block");
                form.AddComponentParameter(409, "Text", "Add");
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
            }));
            body.CloseComponent();
            body.CloseElement();
            body.CloseElement();
        }));
        page.AddAttribute(410, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenComponent<HxButton>(411);
            footer.AddComponentParameter(412, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItemHandleHide));
            footer.AddComponentParameter(413, "Text", "Close");
            footer.AddComponentParameter(414, "Color", ThemeColor.Secondary);
            footer.CloseComponent();
        }));
        // Stores the panel instance for AddItemHandleOpen and AddItemHandleHide.
        page.AddComponentReferenceCapture(415, value => ocAddItem = (HxOffcanvas)value);
        page.CloseComponent();
    }

    /// <summary>
    /// Add payment side panel, with the same layout and backdrop as the item panel. It is bound to
    /// _newPayment, which ShowAddPayment sets before opening, and a valid submit calls
    /// AddInvoicePayment.
    /// </summary>
    private void RenderAddPaymentOffcanvas(RenderTreeBuilder page)
    {
        page.OpenComponent<HxOffcanvas>(417);
        page.AddComponentParameter(418, "Placement", OffcanvasPlacement.End);
        page.AddComponentParameter(419, "OnClosed", EventCallback.Factory.Create(this, HandleOffcanvasClosed));
        page.AddComponentParameter(420, "Backdrop", OffcanvasBackdrop.Static);
        page.AddAttribute(421, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddContent(422, "Add Payment");
        }));
        page.AddAttribute(423, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(424, "div");
            body.AddAttribute(425, "class", "row");
            body.OpenElement(426, "div");
            body.AddAttribute(427, "class", "col-md");
            body.OpenComponent<EditForm>(428);
            // ShowAddPayment gives a new draft on every opening, which the form treats as a new
            // Model with a fresh EditContext.
            body.AddComponentParameter(429, "Model", _newPayment);
            body.AddComponentParameter(430, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddInvoicePayment));
            body.AddAttribute(431, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(432);
                form.CloseComponent();

                form.OpenElement(434, "div");
                form.AddAttribute(435, "class", "row");

                form.OpenElement(436, "div");
                form.AddAttribute(437, "class", "col-md");
                form.OpenComponent<HxInputNumber<decimal>>(438);
                form.AddComponentParameter(439, "Label", "Amount");
                form.AddComponentParameter(440, "InputGroupStartText", "$");
                form.AddComponentParameter(441, "Value", _newPayment.Amount);
                form.AddComponentParameter(442, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _newPayment.Amount = value));
                form.AddComponentParameter(443, "ValueExpression", (Expression<Func<decimal>>)(() => _newPayment.Amount));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(445, "div");
                form.AddAttribute(446, "class", "col-md");
                form.OpenComponent<HxInputDate<DateTime>>(447);
                form.AddComponentParameter(448, "Label", "Date");
                // The date picker shows local time and its value is converted to UTC before it is
                // stored in PaymentDateUtc. The table later shows it through ToLocalTime.
                form.AddComponentParameter(449, "Value", _newPayment.PaymentDateUtc.ToLocalTime());
                // The picked value is taken as local time and turned into UTC. For example, in a
                // UTC+2 zone, picking local midnight stores 22:00 UTC of the previous day, and the
                // ToLocalTime on read brings it back to the picked day.
                form.AddComponentParameter(450, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => _newPayment.PaymentDateUtc = DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime()));
                // The field identity stays PaymentDateUtc, so validation messages refer to the
                // stored UTC property even though the input shows local time.
                form.AddComponentParameter(451, "ValueExpression", (Expression<Func<DateTime>>)(() => _newPayment.PaymentDateUtc));
                form.CloseComponent();
                form.CloseElement();

                form.CloseElement();

                form.OpenElement(453, "div");
                form.AddAttribute(454, "class", "row");

                form.OpenElement(455, "div");
                form.AddAttribute(456, "class", "col-md");
                form.OpenComponent<HxSelect<string, EX_InvoicePaymentMethod>>(457);
                form.AddComponentParameter(458, "Label", "Method");
                // Data stays null until LoadInvoicePaymentMethods returns, and NullDataText is
                // shown until then. The null option leaves PaymentMethodId null.
                form.AddComponentParameter(459, "Data", (IEnumerable<EX_InvoicePaymentMethod>)_invoicePaymentMethods);
                form.AddComponentParameter(460, "AutoSort", false);
                form.AddComponentParameter(461, "TextSelector", new Func<EX_InvoicePaymentMethod, string>(p => p.Name));
                form.AddComponentParameter(462, "ValueSelector", new Func<EX_InvoicePaymentMethod, string>(p => p.Id));
                form.AddComponentParameter(463, "Nullable", (bool?)true);
                form.AddComponentParameter(464, "NullText", "Payment method...");
                form.AddComponentParameter(465, "NullDataText", "Loading...");
                form.AddComponentParameter(466, "Value", _newPayment.PaymentMethodId);
                form.AddComponentParameter(467, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newPayment.PaymentMethodId = value));
                form.AddComponentParameter(468, "ValueExpression", (Expression<Func<string>>)(() => _newPayment.PaymentMethodId));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(470, "div");
                form.AddAttribute(471, "class", "col-md");
                form.OpenComponent<HxInputText>(472);
                form.AddComponentParameter(473, "Label", "Conf/Ref#");
                form.AddComponentParameter(474, "Value", _newPayment.Confirmation);
                form.AddComponentParameter(475, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newPayment.Confirmation = value));
                form.AddComponentParameter(476, "ValueExpression", (Expression<Func<string>>)(() => _newPayment.Confirmation));
                form.CloseComponent();
                form.CloseElement();

                form.CloseElement();

                form.OpenElement(478, "div");
                form.AddAttribute(479, "class", "row");
                form.OpenElement(480, "div");
                form.AddAttribute(481, "class", "col-md");
                form.OpenElement(482, "div");
                form.AddAttribute(483, "class", "d-grid gap-2");
                // Submits the payment form. Validation runs first, then AddInvoicePayment.
                form.OpenComponent<HxSubmit>(484);
                form.AddComponentParameter(485, "Color", ThemeColor.Primary);
                form.AddComponentParameter(486, "CssClass", "btn btn-block");
                form.AddComponentParameter(487, "Text", "Add");
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
            }));
            body.CloseComponent();
            body.CloseElement();
            body.CloseElement();
        }));
        page.AddAttribute(488, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenComponent<HxButton>(489);
            footer.AddComponentParameter(490, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPaymentHandleHide));
            footer.AddComponentParameter(491, "Text", "Close");
            footer.AddComponentParameter(492, "Color", ThemeColor.Secondary);
            footer.CloseComponent();
        }));
        // Stores the panel instance for AddPaymentHandleOpen and AddPaymentHandleHide.
        page.AddComponentReferenceCapture(493, value => ocAddPayment = (HxOffcanvas)value);
        page.CloseComponent();
    }

    /// <summary>
    /// Render mode used by the attribute on the page class. It runs the page interactively in
    /// WebAssembly, and passing false turns prerendering off, so OnInitializedAsync and the service
    /// calls run only in the browser, not also during a server prerender.
    /// </summary>
    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
