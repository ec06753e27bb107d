/*
 * Shows a Quickbooks invoice list page for users who pass the "Company User" policy, with the
 * markup built by hand in BuildRenderTree. On start it asks QuickbooksService whether a valid
 * access token exists. Without one it offers a connect button that leaves the app for an
 * authorization URL; with one it renders a card holding filter controls and a Telerik grid. The
 * grid pulls its rows through ReadItems, which merges the shared Filter with the grid's request
 * and the optional InvoiceNumber route value, then recomputes the footer totals. Row actions open
 * modals or an offcanvas whose references are captured during rendering.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Quickbooks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Agilx.Extensions;

using DataSourceRequest = Telerik.DataSource.DataSourceRequest;

namespace QuareVex.Client.Pages.Billing;

/// <summary>
/// The second route fills InvoiceNumber, which then replaces the typed search text in every grid
/// read until ClearFilter removes it.
/// </summary>
[Route("/billing/invoices")]
[Route("/billing/invoices/{InvoiceNumber}")]
[Layout(typeof(MainLayout))]
[RenderModeInteractiveWebAssembly(prerender: false)]
public class Invoices : ComponentBase, IDisposable
{

    [Parameter]
    public string InvoiceNumber { get; set; }

    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = default!;
    [Inject] private QuickbooksService QuickbooksService { get; set; } = default!;
    [Inject] private StateContainer StateContainer { get; set; } = default!;
    [Inject] private IAuthorizationService AuthService { get; set; } = default!;

    /// <summary>
    /// Holds the search text, client ids and paid flag. The wrapper properties below read it with
    /// defaults and write it with a rebind, and ClearFilter swaps the whole object to reset all
    /// three at once.
    /// </summary>
    private QuickbooksInvoicesGridFilterModel Filter { get; set; } = new QuickbooksInvoicesGridFilterModel();

    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    /// <summary>
    /// Passed with SearchText and _minimumChars to DebounceHelper at the start of each grid read.
    /// </summary>
    private int _debounceDelay = 300;
    private int _minimumChars = 0;

    private IEnumerable<DropdownItem> _clients;

    private List<string> _clientIdsToDisplay;


    private TelerikGrid<QuickbooksInvoicesGridViewModel> _grid = default!;

    private QuickbooksDeleteInvoiceModal _deleteModal = default!;
    private QuickbooksEmailInvoiceModal _emailModal = default!;
    private HxModal _downloadModal;
    private HxOffcanvas _pdfOffcanvas = default!;


    private bool _initialLoad = true;
    private bool hasAccessToken = false;
    /// <summary>
    /// initialLoading shows the wait loader until the token check finishes; hasAccessToken then
    /// chooses between the connect prompt and the invoice card.
    /// </summary>
    private bool initialLoading = true;
    /// <summary>
    /// Drives the loader shown beside the grid and is cleared after a read that gets a result back.
    /// </summary>
    private bool gridLoading = true;
    private bool loadingQuickbooksUrl = false;

    /// <summary>
    /// Footer totals of Amount and Balance, filled by ReadItems and read by the column footer
    /// templates when they render.
    /// </summary>
    private decimal _total = 0;
    private decimal _totalDue = 0;


    protected override async Task OnInitializedAsync()
    {

        // The check runs once, when the component is initialized, and RenderPage branches on its
        // result.
        hasAccessToken = await QuickbooksService.HasValidAccessToken();
        initialLoading = false;


        await base.OnInitializedAsync();
    }

    private async Task ConnectToQuickbooks()
    {
        // Set before the await so the connect button shows its spinner while the URL is fetched.
        loadingQuickbooksUrl = true;

        var url = await QuickbooksService.GetAuthorizationURL();

        loadingQuickbooksUrl = false;
        // forceLoad true makes the browser load the URL outright instead of routing inside the
        // Blazor app, which an outside authorization page needs.
        NavigationManager.NavigateTo(url, true);
    }


    private async Task ReadItems(GridReadEventArgs args)
    {

        // A true result drops this read: args.Data and args.Total stay unset and the totals keep
        // their previous values.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay)) return;

        

        // Builds a fresh request rather than sending Filter itself, adding the grid's sort, filter
        // and group state. A route invoice number wins over the typed search, so
        // /billing/invoices/1042 searches for 1042 whatever the box holds.
        var request = new QuickbooksInvoicesGridFilterModel
        {
            SearchText = InvoiceNumber ?? SearchText,
            DataSourceRequest = args.Request,
            ClientIds = ClientIds,
            ShowPaid = ShowPaid,
        };

        TelerikDataEnvelope<QuickbooksInvoicesGridViewModel>? result = await QuickbooksService.GetInvoiceGridModels(request);

        if (result == null)
            return;

        // Converts the server envelope into the shape the grid expects; the envelope's own
        // CurrentPageData is still used below for the totals.
        var dataResults = result.ToTelerikDataClientResult(args);

        args.Data = dataResults.CurrentPageData;
        args.Total = dataResults.TotalItemCount;

        if(result.CurrentPageData != null && result.CurrentPageData.Count > 0)
        {
            // Missing values count as zero, so amounts 100, null and 50.25 give a total of 150.25.
            // The sums cover only the rows in this result's CurrentPageData.
            _total = result.CurrentPageData.Sum(x => x.Amount.HasValue ? x.Amount.Value : 0);
            _totalDue = result.CurrentPageData.Sum(x => x.Balance.HasValue ? x.Balance.Value : 0);
        }
        else
        {
            // An empty or missing row set resets both footers to zero instead of leaving the
            // previous read's totals.
            _total = 0;
            _totalDue = 0;
        }

        gridLoading = false;

    }


    private async Task DeleteInvoice(string invoiceId)
    {
        // The modal receives the Quickbooks transaction id; after a delete it raises FileDeleted,
        // which RenderPage wires to a grid rebind.
        await _deleteModal!.Show(invoiceId);
    }

    private async Task OpenInvoicePaymentLinkInNewTab(string url)
    {
        // open resolves to the browser's window.open, and _blank asks for a new tab or window.
        await JS.InvokeVoidAsync("open", url, "_blank");
    }

    private async Task EmailInvoice(string invoiceId, string quickbooksCustomerId)
    {
        await _emailModal!.Show(invoiceId, quickbooksCustomerId);
    }

    private async Task DownloadInvoicePdf(string invoiceId, string invoiceNumber)
    {
        // The modal is shown before the fetch so the user sees progress, and is hidden only after
        // the awaited JS call has received the stream.
        await _downloadModal.ShowAsync();
        Stream fileStream = await QuickbooksService.DownloadInvoicePdf(invoiceId);


        string fileName = $"Invoice-{invoiceNumber}.pdf";

        // The reference lets JavaScript read the .NET stream; the using disposes it when the
        // method ends, after the awaited JS call.
        using var streamRef = new DotNetStreamReference(stream: fileStream);

        await JS.InvokeVoidAsync("downloadFileFromStream", fileName, streamRef);
        await _downloadModal.HideAsync();
    }


    public TelerikPdfViewer? PdfViewerRef { get; set; }
    public byte[]? FileData { get; set; }

    private async Task ViewPdf(string invoiceId, string invoiceNumber)
    {

        // Clearing first makes the offcanvas body show its loader instead of the previously viewed
        // invoice while the new one loads.
        FileData = null;
        await _pdfOffcanvas.ShowAsync();

        // Kept for OnPdfDownload, which names the file when the user downloads from the viewer.
        _selectedInvoiceNumber = invoiceNumber;


        Stream fileStream = await QuickbooksService.DownloadInvoicePdf(invoiceId);

        // The viewer takes a byte array, so the whole stream is read into memory. Setting FileData
        // switches the offcanvas body from the loader to the viewer on the next render.
        FileData = fileStream.ToByteArray();
    }

    private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
    {
        // Only the file name is changed; for invoice 1042 the viewer downloads it as Invoice-1042.
        args.FileName = "Invoice-" + _selectedInvoiceNumber;
    }


    public void Dispose()
    {
    }

    /// <summary>
    /// Reads never return null, so the search box and the request see "" when no search is set.
    /// Every write goes through OnFilter, so a new value starts a fresh read from page one.
    /// </summary>
    private string SearchText
    {
        get { return Filter.SearchText ?? ""; }
        set { Filter.SearchText = value;  OnFilter(); }
    }

    /// <summary>
    /// When Filter has no list, each read returns a new empty one, so adding to it does not change
    /// Filter. Only assigning the property changes the filter, and that rebinds.
    /// </summary>
    private List<string> ClientIds
    {
        get { return Filter.ClientIds ?? new List<string>(); }
        set { Filter.ClientIds = value; OnFilter(); }
    }

    private bool ShowPaid
    {
        get { return Filter.ShowPaid; }
        set { Filter.ShowPaid = value; OnFilter(); }
    }



    private void OnFilter()
    {
        // The page is reset before Rebind, so the read asks for page one. _grid is captured only
        // once the grid renders, which happens only after the account is connected.
        _grid.CurrentPage = 1;
        _grid.Rebind();

    }

    public async Task ClearFilter()
    {
        // A route invoice number takes priority over the other filters. Clearing it navigates to
        // the plain route and returns, leaving the search, client and paid filters as they were.
        if(InvoiceNumber != null)
        {
            InvoiceNumber = null;
            NavigationManager.NavigateTo("/billing/invoices");
            return;
        }

        // Replacing Filter directly bypasses the property setters, so the reset costs one rebind,
        // made by the OnFilter call below, rather than one per field.
        Filter = new QuickbooksInvoicesGridFilterModel();
        _clientIdsToDisplay = null;
        OnFilter();
    }


    private string _selectedInvoiceNumber = "";


    /// <summary>
    /// Wraps the page in AuthorizeView with the "Company User" policy: authorized users get
    /// RenderPage, others get RedirectToLogin. Sequence numbers restart inside each nested fragment
    /// because each fragment builds its own frame range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(0);
            layoutBuilder.AddAttribute(1, "Policy", "Company User");
            layoutBuilder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderPage));
            layoutBuilder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectToLogin>(0);
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPage(RenderTreeBuilder builder)
    {
        // Raises the Bootstrap offcanvas height so the top-placed PDF panel below has room for the
        // viewer's 82vh height.
        builder.AddMarkupContent(0, "<style>\r\n    .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {\r\n        --bs-offcanvas-height: 90vh !important;\r\n    }\r\n</style>\r\n");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "row");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-md");

        // The three branches use distinct sequence numbers (5, 7 to 16, and 17 to 20), so the diff
        // treats a switch between them as removing one subtree and inserting another.
        if (initialLoading)
        {
            builder.OpenComponent<TelerikLoaderContainer>(5);
            builder.AddAttribute(6, "Text", "Please wait...");
            builder.CloseComponent();
        }
        else if (!hasAccessToken)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-md");
            builder.AddMarkupContent(11, "<p>\r\n    It appears as though your account is not connected to Quickbooks. Please click the button below to connect your account.\r\n</p>\r\n");
            builder.OpenComponent<HxButton>(12);
            builder.AddAttribute(13, "Text", "Connect to Quickbooks");
            builder.AddAttribute(14, "Color", (ThemeColor?)ThemeColor.Primary);
            // Spinner follows loadingQuickbooksUrl, which ConnectToQuickbooks sets around its
            // await.
            builder.AddAttribute(15, "Spinner", (bool?)loadingQuickbooksUrl);
            builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConnectToQuickbooks));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // The grid lives inside this card, so _grid is captured only in this branch. The
            // modals and offcanvas below sit outside the branches and are rendered in every state
            // for an authorized user.
            builder.OpenComponent<HxCard>(17);
            builder.AddAttribute(18, "CssClass", "");
            builder.AddAttribute(19, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddMarkupContent(0, "Invoices")));
            builder.AddAttribute(20, "BodyTemplate", (RenderFragment)RenderCardBody);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<QuickbooksDeleteInvoiceModal>(21);
        // After a delete the grid re-reads with the current filters and page; unlike OnFilter, it
        // does not reset to page one.
        builder.AddAttribute(22, "FileDeleted", EventCallback.Factory.Create(this, () => _grid.Rebind()));
        builder.AddComponentReferenceCapture(23, value => _deleteModal = (QuickbooksDeleteInvoiceModal)value);
        builder.CloseComponent();

        builder.OpenComponent<QuickbooksEmailInvoiceModal>(24);
        builder.AddComponentReferenceCapture(25, value => _emailModal = (QuickbooksEmailInvoiceModal)value);
        builder.CloseComponent();

        // A static backdrop and no close button keep this modal up until DownloadInvoicePdf hides
        // it.
        builder.OpenComponent<HxModal>(26);
        builder.AddAttribute(27, "Size", (ModalSize?)ModalSize.Small);
        builder.AddAttribute(28, "Centered", (bool?)true);
        builder.AddAttribute(29, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
        builder.AddAttribute(30, "ShowCloseButton", (bool?)false);
        builder.AddAttribute(31, "BodyTemplate", (RenderFragment)(modalBuilder =>
        {
            modalBuilder.AddMarkupContent(0, "<div style=\"text-align:center; padding: 20px;\"><div style=\"margin: 20px;\" id=\"loading\"></div></div>\r\n");
            modalBuilder.AddMarkupContent(1, "<div style=\"text-align: center\">\r\n    Getting Invoice from Quickbooks...\r\n</div>");
        }));
        builder.AddComponentReferenceCapture(32, value => _downloadModal = (HxModal)value);
        builder.CloseComponent();

        builder.OpenComponent<HxOffcanvas>(33);
        builder.AddAttribute(34, "Placement", (OffcanvasPlacement?)OffcanvasPlacement.Top);
        builder.AddAttribute(35, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddAttribute(36, "BodyTemplate", (RenderFragment)(offcanvasBuilder =>
        {
            // FileData is null before any view and while a new PDF loads, so the panel shows a
            // loader then. The loader and viewer use separate sequence numbers, so switching
            // between them replaces the component.
            if (FileData == null)
            {
                offcanvasBuilder.OpenComponent<TelerikLoaderContainer>(0);
                offcanvasBuilder.AddAttribute(1, "Text", "Getting Invoice PDF...");
                offcanvasBuilder.CloseComponent();
                return;
            }

            offcanvasBuilder.OpenComponent<TelerikPdfViewer>(2);
            offcanvasBuilder.AddAttribute(3, "Width", "100%");
            offcanvasBuilder.AddAttribute(4, "Height", "82vh");
            offcanvasBuilder.AddAttribute(5, "Data", FileData);
            offcanvasBuilder.AddAttribute(6, "Zoom", 1m);
            offcanvasBuilder.AddAttribute(7, "OnDownload", EventCallback.Factory.Create<PdfViewerDownloadEventArgs>(this, OnPdfDownload));
            offcanvasBuilder.AddComponentReferenceCapture(8, value => PdfViewerRef = (TelerikPdfViewer)value);
            offcanvasBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(37, value => _pdfOffcanvas = (HxOffcanvas)value);
        builder.CloseComponent();
    }

    private void RenderCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row mb-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-8");
        builder.OpenComponent<HxInputText>(4);
        builder.AddAttribute(5, "Placeholder", "Search by Invoice Number, Customer or Amount...");
        // OnChange updates SearchText when the input commits its change, not on every keystroke,
        // so each committed edit triggers one rebind.
        builder.AddAttribute(6, "BindEvent", BindEvent.OnChange);
        builder.AddAttribute(7, "Value", SearchText);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { SearchText = value; }));
        // Tells the input which property it edits, which Blazor input components use for
        // validation and field naming.
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "col-md-4");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxCheckbox>(14);
        builder.AddAttribute(15, "CssClass", "me-4");
        builder.AddAttribute(16, "Text", "Show Paid");
        builder.AddAttribute(17, "Value", ShowPaid);
        // Setting ShowPaid through its property rebinds the grid from page one.
        builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ShowPaid = value; }));
        builder.AddAttribute(19, "ValueExpression", (Expression<Func<bool>>)(() => ShowPaid));
        builder.CloseComponent();
        builder.OpenComponent<HxButton>(20);
        builder.AddAttribute(21, "Text", "Clear");
        builder.AddAttribute(22, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddAttribute(23, "Outline", (bool?)true);
        builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "row mb-2");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "col-md");

        builder.OpenComponent<TelerikLoaderContainer>(29);
        // Stays visible until a read returns a result; it is rendered alongside the grid, not in
        // place of it.
        builder.AddAttribute(30, "Visible", gridLoading);
        builder.AddAttribute(31, "Text", "Getting Invoices from Quickbooks...");
        builder.CloseComponent();

        builder.OpenComponent<TelerikGrid<QuickbooksInvoicesGridViewModel>>(32);
        builder.AddAttribute(33, "Height", "calc(100vh - 200px)");
        builder.AddAttribute(34, "Sortable", true);
        // With OnRead set, the grid holds no data of its own: each sort, group or rebind calls
        // ReadItems.
        builder.AddAttribute(35, "Pageable", false);
        builder.AddAttribute(36, "Groupable", true);
        builder.AddAttribute(37, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
        builder.AddAttribute(38, "OnRowRender", (Action<GridRowRenderEventArgs>)(row => row.Class = "row-hover"));
        builder.AddAttribute(39, "SelectionMode", GridSelectionMode.None);
        builder.AddAttribute(40, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(41, "GridColumns", (RenderFragment)RenderGridColumns);
        // Captured here for OnFilter and the delete callback; it stays default until this card
        // body has rendered.
        builder.AddComponentReferenceCapture(42, value => _grid = (TelerikGrid<QuickbooksInvoicesGridViewModel>)value);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        // Columns appear in the order these calls are made.
        AddGridColumn(builder, "DocNumber", "Invoice", "120px", null,
            context => cell =>
            {
                if (context is QuickbooksInvoicesGridViewModel invoice)
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, invoice.DocNumber);
                    cell.CloseElement();
                }
            });

        AddGridColumn(builder, "DueDate", "Due", "120px", null,
            context => cell =>
            {
                if (context is QuickbooksInvoicesGridViewModel invoice)
                {
                    cell.OpenElement(0, "span");
                    // A null due date renders an empty cell; "d" is the short date pattern of the
                    // current culture.
                    cell.AddContent(1, invoice.DueDate?.ToString("d"));
                    cell.CloseElement();
                }
            });

        // Columns without a template show the raw field value.
        AddGridColumn(builder, "TrnId", "Trn Id", "120px");
        AddGridColumn(builder, "SprintName", "Sprint", "120px");
        AddGridColumn(builder, "CustomerName", "Customer", "300px");

        AddGridColumn(builder, "Amount", "Amount", "120px", ColumnTextAlign.Right,
            context => cell =>
            {
                if (context is QuickbooksInvoicesGridViewModel invoice)
                {
                    cell.OpenElement(0, "span");
                    // "C" formats the amount as currency in the current culture; a null amount
                    // leaves the cell empty.
                    cell.AddContent(1, invoice.Amount?.ToString("C"));
                    cell.CloseElement();
                }
            },
            footer => footerBuilder => RenderTotal(footerBuilder, _total));

        AddGridColumn(builder, "Balance", "Balance", "120px", ColumnTextAlign.Right,
            context => cell =>
            {
                if (context is QuickbooksInvoicesGridViewModel invoice)
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, invoice.Balance?.ToString("C"));
                    cell.CloseElement();
                }
            },
            footer => footerBuilder => RenderTotal(footerBuilder, _totalDue));

        AddGridColumn(builder, "IsPaid", "Status", "140px", ColumnTextAlign.Center,
            context => cell =>
            {
                if (context is not QuickbooksInvoicesGridViewModel invoice)
                    return;

                // The first matching case wins: paid beats overdue, and overdue beats due soon. An
                // unpaid invoice that is not overdue and is due 3 days from now shows DUE SOON;
                // one due in 10 days shows OPEN. A null DueDate makes the comparison false, so it
                // shows OPEN.
                if (invoice.IsPaid)
                    AddStatusBadge(cell, ThemeColor.Success, "PAID");
                else if (invoice.IsOverdue)
                    AddStatusBadge(cell, ThemeColor.Danger, "PAST DUE");
                else if (invoice.DueDate < DateTime.Now.AddDays(7))
                    AddStatusBadge(cell, ThemeColor.Warning, "DUE SOON");
                else
                    AddStatusBadge(cell, ThemeColor.Primary, "OPEN");
            });

        // No field is given, so this column binds no data and shows only the template.
        AddGridColumn(builder, null, "Actions", "180px", null,
            context => cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "style", "white-space: nowrap;");

                if (context is QuickbooksInvoicesGridViewModel invoice)
                {
                    cell.OpenElement(2, "div");
                    cell.AddAttribute(3, "class", "hover-target");

                    // TrnId is sent to the service calls as the invoice id, while DocNumber is
                    // used only for display and file names.
                    AddActionIcon(cell, "Delete Invoice", BootstrapIcon.Trash, () => DeleteInvoice(invoice.TrnId));
                    AddActionIcon(cell, "Email invoice to clients default contact address", BootstrapIcon.Envelope, () => EmailInvoice(invoice.TrnId, invoice.CustomerId));
                    AddActionIcon(cell, "Download Invoice as a PDF", BootstrapIcon.CloudArrowDown, () => DownloadInvoicePdf(invoice.TrnId, invoice.DocNumber));
                    AddActionIcon(cell, "View Invoice", BootstrapIcon.Eye, () => ViewPdf(invoice.TrnId, invoice.DocNumber));

                    // Pay Online is offered only when the invoice has a payment link.
                    if (invoice.InvoiceLink != null)
                    {
                        AddActionIcon(cell, "Pay Online", BootstrapIcon.Globe, () => OpenInvoicePaymentLinkInNewTab(invoice.InvoiceLink));
                    }

                    cell.CloseElement();
                }

                cell.CloseElement();
            });
    }

    /// <summary>
    /// Optional attributes are left out when null, so the grid's defaults apply. Each attribute
    /// keeps a fixed sequence number whether or not it is added, which the render diff relies on.
    /// </summary>
    private static void AddGridColumn(RenderTreeBuilder builder, string? field, string title, string width,
        ColumnTextAlign? textAlign = null, RenderFragment<object>? template = null, RenderFragment<FooterTemplateContext>? footerTemplate = null)
    {
        builder.OpenComponent<GridColumn>(0);
        if (field != null)
            builder.AddAttribute(1, "Field", field);
        builder.AddAttribute(2, "Title", title);
        if (textAlign != null)
            builder.AddAttribute(3, "TextAlign", textAlign);
        builder.AddAttribute(4, "Width", width);
        if (template != null)
            builder.AddAttribute(5, "Template", template);
        if (footerTemplate != null)
            builder.AddAttribute(6, "FooterTemplate", footerTemplate);
        builder.CloseComponent();
    }

    /// <summary>
    /// Writes "Total: " and the amount as currency; for 150.25 in an en-US culture this shows
    /// Total: $150.25.
    /// </summary>
    private static void RenderTotal(RenderTreeBuilder builder, decimal total)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "text-align: right;");
        builder.AddMarkupContent(2, "Total: ");
        builder.AddContent(3, total.ToString("C"));
        builder.CloseElement();
    }

    /// <summary>
    /// Each badge fills the cell width, so the status pills line up across rows.
    /// </summary>
    private static void AddStatusBadge(RenderTreeBuilder builder, ThemeColor color, string text)
    {
        builder.OpenComponent<HxBadge>(0);
        builder.AddAttribute(1, "Type", (BadgeType?)BadgeType.RoundedPill);
        builder.AddAttribute(2, "CssClass", "w-100");
        builder.AddAttribute(3, "Color", (ThemeColor?)color);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Not static because EventCallback.Factory.Create takes this as the receiver, which makes the
    /// component re-render after the click handler finishes. That re-render shows the modal and
    /// viewer state changes.
    /// </summary>
    private void AddActionIcon(RenderTreeBuilder builder, string tooltip, IconBase icon, Func<Task> onClick)
    {
        builder.OpenComponent<HxTooltip>(0);
        builder.AddAttribute(1, "Text", tooltip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HxIcon>(0);
            content.AddAttribute(1, "Icon", icon);
            content.AddAttribute(2, "style", "cursor: pointer;margin-left: 10px;");
            content.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

}
