/*
 * Blazor page that lets an authorized user create one invoice and save it through the invoice
 * service. OnInitializedAsync builds a new invoice dated now, due thirty days later and given a
 * fresh GUID id. It loads customers, statuses and terms in parallel and then wraps the invoice in
 * an EditContext. The render tree nests a layout, a card, an EditForm and two rows of inputs, each
 * writing straight into the invoice. Picking a term recomputes the due date through the
 * field-changed handler. A valid submit posts the invoice and, on HTTP 200, moves to the edit page
 * for that id.
 */
namespace QuareVex.Client.Pages.Developer.Examples
{
    #region Using
    using Layouts;

    using Shared.Entities.Examples;

    using Services.Api.Examples;

    using System.Linq.Expressions;

    using Microsoft.AspNetCore.Components.Forms;

    using Microsoft.AspNetCore.Components.Rendering;

    using Microsoft.AspNetCore.Components.Web;

    using Havit.Blazor.Components.Web;

    using Havit.Blazor.Components.Web.Bootstrap;

    using Microsoft.AspNetCore.Components;

    using Microsoft.AspNetCore.Authorization;
    #endregion
    /// <summary>
    /// Access needs an authorized user; the nested attribute class below fixes the render mode for
    /// this route.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Developer/Examples/CreateInvoice")]
    [CreateInvoice.WebAssemblyRenderModeAttribute]
    public class CreateInvoice : ComponentBase
    {
        #region Dependency Injection
        /// <summary>
        /// Shows the success or error message after a save attempt.
        /// </summary>
        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Supplies both the status and term lists and performs the create call.
        /// </summary>
        [Inject]
        private EX_InvoiceService InvoicesService { get; set; }

        [Inject]
        private EX_CustomerService CustomersService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        #endregion

        #region Variables
        /// <summary>
        /// The single model that every input reads and writes and that SaveInvoice posts; it is
        /// null until OnInitializedAsync assigns it.
        /// </summary>
        private EX_Invoice _invoice;
        /// <summary>
        /// Each lookup list stays null until its load finishes; meanwhile its select is given the
        /// matching "Loading ..." text as NullDataText.
        /// </summary>
        private List<EX_Customer> _customers;
        private List<EX_InvoiceStatus> _invoiceStatuses;
        private List<EX_InvoiceTerm> _invoiceTerms;

        /// <summary>
        /// Created only after the lookups load, so RenderInvoiceForm's null check keeps the form
        /// hidden during loading.
        /// </summary>
        private EditContext invoiceContext;
        #endregion

        #region Lifecycle Methods
        protected override void OnParametersSet()
        {

        }

        /// <summary>
        /// Example: opened at 1 March 10:00, the invoice date is 1 March 10:00 and the due date is
        /// 31 March 10:00. The three loads write to separate fields, so Task.WhenAll can run them
        /// at once.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // initialize invoice
            _invoice = new EX_Invoice
                       {
                           InvoiceDate = DateTime.Now,
                           DueDate = DateTime.Now.AddDays(30),
                           Id = Guid.NewGuid().ToString()
                       };

            // load related data
            await Task.WhenAll(LoadCustomers(),
                               LoadInvoiceStatuses(),
                               LoadInvoiceTerms());

            // initialize context
            invoiceContext = new EditContext(_invoice);
            // Hooked to the same context the EditForm uses, so edits made through the bound inputs
            // reach the handler.
            invoiceContext.OnFieldChanged += EditContext_OnFieldChanged;
        }

        #endregion
        #region Service Methods
        private async Task LoadCustomers()
        {
            // Replaces the whole customer list; the select then shows FullName for each entry and
            // stores its Id.
            _customers = await CustomersService.GetCustomers();
        }

        private async Task LoadInvoiceStatuses()
        {
            // Only the statuses this service returns as active are offered.
            _invoiceStatuses = await InvoicesService.GetActiveInvoiceStatuses();
        }

        private async Task LoadInvoiceTerms()
        {
            // Each term's NumberOfDays drives the due date calculation in the change handler.
            _invoiceTerms = await InvoicesService.GetOrgInvoiceTerms();
        }
        #endregion

        #region Edit Context Event Handlers
        /// <summary>
        /// Reacts only when the field name is InvoiceTermId. It looks up the selected term and sets
        /// the due date to the invoice date plus that term's days: invoice date 1 May and a 45-day
        /// term give 15 June. If the invoice date is null, the due date becomes null. Later changes
        /// to the invoice date alone leave the due date as it is.
        /// </summary>
        private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            // Writes every changed field name to the console.
            Console.WriteLine(e.FieldIdentifier.FieldName);

            // if term has changed update due date
            if (e.FieldIdentifier.FieldName == "InvoiceTermId")
            {
                // find current term selected
                var currentTerm = _invoiceTerms?.FirstOrDefault(x => x.Id == _invoice?.InvoiceTermId);
                
                // if term found update invoice due date
                if (currentTerm != null && _invoice != null) _invoice.DueDate = _invoice.InvoiceDate?.AddDays((int)currentTerm?.NumberOfDays);
            }

        }
        #endregion

        #region Local Methods
        /// <summary>
        /// Runs only through OnValidSubmit, so the data-annotation checks have already passed. Only
        /// status 200 counts as success; any other status, including other 2xx codes, takes the
        /// error branch. The id used for navigation is the one generated on the client in
        /// OnInitializedAsync.
        /// </summary>
        private async Task SaveInvoice()
        {
            // success creating invoice
            if ((await InvoicesService.CreateInvoice(_invoice)).StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Console trace of the success path.
                Console.WriteLine("Invoice created");
                // notify user
                MessengerService.AddInformation("Invoice successfully created!");

                // navigate to edit invoice page
                NavigationManager.NavigateTo($"/Developer/Examples/EditInvoice/{_invoice?.Id}");
            }
            // error creating invoice
            else
            {
                Console.WriteLine("Error creating invoice");
                // The user sees a generic message; the response body is not read.
                MessengerService.AddError("Something went wrong. Please try again.");
            }
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Sequence numbers are constant literals within each builder, which the renderer uses to
        /// match frames between renders. Nested fragments start again at zero because each has its
        /// own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            // Lays out one row with empty one-column spacers on both sides of a ten-column card.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenElement(0, "div");
                layout.AddAttribute(1, "class", "row");
                layout.AddMarkupContent(2, "<div class=\"col-md-1\"></div>");

                layout.OpenElement(3, "div");
                layout.AddAttribute(4, "class", "col-md-10");
                layout.OpenComponent<HxCard>(5);
                layout.AddAttribute(6, "HeaderTemplate", (RenderFragment)(header => header.AddContent(0, "Create Invoice")));
                // Passed as a method group, so the form is rebuilt from current state on every
                // render of the card body.
                layout.AddAttribute(7, "BodyTemplate", (RenderFragment)RenderInvoiceForm);
                layout.CloseComponent();
                layout.CloseElement();

                layout.AddMarkupContent(8, "<div class=\"col-md-1\"></div>");
                layout.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders nothing until both the invoice and its EditContext exist.
        /// </summary>
        private void RenderInvoiceForm(RenderTreeBuilder body)
        {
            // form is shown once invoice and context are ready
            if (_invoice == null || invoiceContext == null) return;

            body.OpenComponent<EditForm>(0);
            body.AddAttribute(1, "EditContext", invoiceContext);
            // The callback receives the EditContext but SaveInvoice takes no arguments and reads
            // _invoice directly.
            body.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveInvoice));
            // The context argument is ignored; the fields bind to _invoice and the EditForm's own
            // context.
            body.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderInvoiceFields));
            body.CloseComponent();
        }

        /// <summary>
        /// Two rows of three columns each, plus a submit button. The DataAnnotationsValidator comes
        /// first so that validation covers the whole form.
        /// </summary>
        private void RenderInvoiceFields(RenderTreeBuilder form)
        {
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();

            // first row: number, customer, status
            form.OpenElement(1, "div");
            form.AddAttribute(2, "class", "row");

            form.OpenElement(3, "div");
            form.AddAttribute(4, "class", "col-md");
            form.OpenComponent<HxInputText>(5);
            form.AddAttribute(6, "Label", "Invoice Number");
            form.AddAttribute(7, "Value", _invoice.InvoiceNumber);
            form.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _invoice.InvoiceNumber = value));
            // ValueExpression tells the form which field this input represents, for validation
            // messages and change notifications.
            form.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => _invoice.InvoiceNumber));
            form.CloseComponent();
            form.CloseElement();

            // Each RenderSelect call takes one sequence number and opens a region, so the helper's
            // own internal numbers cannot clash with this method's.
            RenderSelect(form, 10, "Customer", _customers, p => p.FullName, p => p.Id,
                         "Please select a customer...", "Loading customers...",
                         _invoice.CustomerId, value => _invoice.CustomerId = value, () => _invoice.CustomerId);

            RenderSelect(form, 11, "Status", _invoiceStatuses, p => p.Name, p => p.Id,
                         "Status...", "Loading statuses...",
                         _invoice.InvoiceStatusId, value => _invoice.InvoiceStatusId = value, () => _invoice.InvoiceStatusId);

            form.CloseElement();

            // second row: invoice date, terms, due date
            form.OpenElement(12, "div");
            form.AddAttribute(13, "class", "row");

            form.OpenElement(14, "div");
            form.AddAttribute(15, "class", "col-md");
            form.OpenComponent<HxInputDate<DateTime?>>(16);
            form.AddAttribute(17, "Label", "Invoice Date");
            form.AddAttribute(18, "Value", _invoice.InvoiceDate);
            form.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _invoice.InvoiceDate = value));
            form.AddAttribute(20, "ValueExpression", (Expression<Func<DateTime?>>)(() => _invoice.InvoiceDate));
            form.CloseComponent();
            form.CloseElement();

            // Its ValueExpression names InvoiceTermId, the field name the change handler checks
            // before updating the due date.
            RenderSelect(form, 21, "Terms", _invoiceTerms, p => p.Name, p => p.Id,
                         "Terms...", "Loading terms...",
                         _invoice.InvoiceTermId, value => _invoice.InvoiceTermId = value, () => _invoice.InvoiceTermId);

            form.OpenElement(22, "div");
            form.AddAttribute(23, "class", "col-md");
            form.OpenComponent<HxInputDate<DateTime?>>(24);
            form.AddAttribute(25, "Label", "Due Date");
            form.AddAttribute(26, "Value", _invoice.DueDate);
            form.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _invoice.DueDate = value));
            // The due date stays editable by hand after a term sets it.
            form.AddAttribute(28, "ValueExpression", (Expression<Func<DateTime?>>)(() => _invoice.DueDate));
            form.CloseComponent();
            form.CloseElement();

            form.CloseElement();

            form.OpenComponent<HxSubmit>(29);
            form.AddAttribute(30, "Style", "margin-top: 20px;");
            form.AddAttribute(31, "Text", "Create");
            form.AddAttribute(32, "Color", (ThemeColor?)ThemeColor.Primary);
            form.CloseComponent();
        }

        /// <summary>
        /// Builds one column holding a nullable string-valued select over any item type. The caller
        /// supplies the display and value selectors together with the get, set and expression trio
        /// for the bound property.
        /// </summary>
        private void RenderSelect<TItem>(RenderTreeBuilder builder, int sequence, string label, IEnumerable<TItem> data,
                                         Func<TItem, string> textSelector, Func<TItem, string> valueSelector,
                                         string nullText, string nullDataText, string value,
                                         Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // The region scopes sequence numbers 0 to 13 to this call.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md");
            builder.OpenComponent<HxSelect<string, TItem>>(2);
            builder.AddAttribute(3, "Label", label);
            builder.AddAttribute(4, "Data", data);
            // Keeps items in the order the service returned them.
            builder.AddAttribute(5, "AutoSort", false);
            builder.AddAttribute(6, "TextSelector", textSelector);
            builder.AddAttribute(7, "ValueSelector", valueSelector);
            // Allows an empty choice, shown with NullText, which stores null in the bound
            // property.
            builder.AddAttribute(8, "Nullable", (bool?)true);
            builder.AddAttribute(9, "NullText", nullText);
            builder.AddAttribute(10, "NullDataText", nullDataText);
            builder.AddAttribute(11, "Value", value);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(13, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion

        #region Render Mode
        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Interactive WebAssembly rendering with prerendering turned off, so the component
            /// only runs in the browser.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
        #endregion

    }
}
