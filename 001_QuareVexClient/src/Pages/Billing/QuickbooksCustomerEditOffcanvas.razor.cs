/*
 * Shows a large offcanvas form for creating or editing a Quickbooks customer, rendered only for
 * users who satisfy the "Company User" policy. A parent holds a reference to the component and
 * calls AddEditAsync. That call clears old errors and loads either a fetched edit model or a blank
 * one through LoadDataAsync, then opens the panel. IsNew and _model, both set during loading,
 * decide the title, whether the form is drawn and which service call Save makes. A valid submit
 * goes through QuickbooksService; a 200 OK closes the panel, raises CustomerSaved and shows a
 * toast, and any other status puts server messages under the form. The footer's Create Invoice
 * action follows the same success and error path.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Billing
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Connections;
    using Microsoft.AspNetCore.Http.Connections.Client;
    using Microsoft.JSInterop;
    using Blazored.LocalStorage;
    using Havit.Blazor.Components.Web;
    using Havit.Blazor.Components.Web.Bootstrap;
    using QuareVex.Shared.Entities;
    using System.Linq.Expressions;
    using System.Net;
    using System.Net.Http.Json;
    using System.Web;
    using QuareVex.Client.Components.Generic;
    using QuareVex.Client.Layouts;
    using QuareVex.Client.Services.Api.Quickbooks;
    using QuareVex.Client.Services.Api.Utilities;
    using QuareVex.Shared.Models.Quickbooks;

    #pragma warning restore 1591

#pragma warning disable 1591
    /// <summary>
    /// Makes the component run interactively in WebAssembly; the nested attribute class at the end
    /// of the type supplies the mode.
    /// </summary>
    [QuickbooksCustomerEditOffcanvas.__PrivateComponentRenderModeAttribute]
    public class QuickbooksCustomerEditOffcanvas : ComponentBase
    {
        /// <summary>
        /// Filled once in OnInitializedAsync and passed as the State select's Data, so it stays
        /// null until the service call returns.
        /// </summary>
        private List<State> _states;

        /// <summary>
        /// Reads IsNew, which LoadDataAsync sets, so the header text follows the most recent
        /// AddEditAsync call.
        /// </summary>
        private string Title => !IsNew ? "Edit QB Customer" : "New QB Customer";

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, but only when the Authorized branch
        /// renders. AddEditAsync, Save, CreateInvoice and the Cancel button all call through it, so
        /// they need at least one authorized render to have happened first.
        /// </summary>
        private HxOffcanvas _offcanvas;

        /// <summary>
        /// Raised after a successful save or invoice, once the panel is already hidden, so the
        /// parent can reload its own data.
        /// </summary>
        [Parameter]
        public EventCallback CustomerSaved { get; set; }

        [Inject]
        private QuickbooksService QuickbooksService { get; set; }

        [Inject]
        private UtilitiesService UtilitiesService { get; set; }

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Loads the state list once per component instance rather than on each AddEditAsync; every
        /// later form reuses the same list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _states = await UtilitiesService.GetStates();
        }

        /// <summary>
        /// Stays null until LoadDataAsync assigns it. While it is null, the card body draws no
        /// form, and Save and CreateInvoice return early.
        /// </summary>
        private QuickbooksCustomerEditModel _model = null;

        /// <summary>
        /// True when LoadDataAsync was given no id. Title, the Save branch and the success and
        /// error messages depend on it.
        /// </summary>
        private bool IsNew;

        /// <summary>
        /// Entry point for the parent. Pass null to start a blank customer, or a Quickbooks
        /// customer id to edit an existing one.
        /// </summary>
        public async Task AddEditAsync(string quickbooksCustomerId = null)
        {
            // Errors from an earlier session are removed only here; Save and CreateInvoice add to
            // the list but never clear it.
            _additionalErrors.Clear();

            // Drops the previous customer's model before the fetch, so a render during the await
            // cannot draw the form with stale values.
            _model = null;
            await LoadDataAsync(quickbooksCustomerId);

            // The panel opens only after the model is loaded, so the form appears already filled.
            await _offcanvas.ShowAsync();
        }

        /// <summary>
        /// Server-side validation messages shown as red lines under the form. They build up over
        /// repeated failed saves until the next AddEditAsync.
        /// </summary>
        List<string> _additionalErrors = new List<string>();

        /// <summary>
        /// Decides new-versus-edit from whether an id is present and sets _model to match.
        /// StateHasChanged then redraws the form for the new model.
        /// </summary>
        protected async Task LoadDataAsync(string quickbooksCustomerId = null)
        {
            // Only null counts as new; an empty string is treated as an id and passed to the
            // service.
            IsNew = quickbooksCustomerId == null;
            // For an id, the service returns the prefilled edit model. For null, a fresh
            // QuickbooksCustomerEditModel with default values backs the form.
            _model = quickbooksCustomerId != null ? await QuickbooksService.GetCustomerEditModel(quickbooksCustomerId) : new QuickbooksCustomerEditModel();

            // Required because AddEditAsync is called by the parent, not by one of this
            // component's own event handlers, so no redraw would happen on its own.
            StateHasChanged();
        }

        /// <summary>
        /// Bound to the EditForm's OnValidSubmit, so it runs only after the data-annotations
        /// validator passes.
        /// </summary>
        private async Task Save()
        {
            // Guards against a submit arriving before a model exists, such as while LoadDataAsync
            // is still fetching.
            if (_model == null)
                return;

            // IsNew picks CreateCustomer or UpdateCustomer; both receive the same bound model.
            var response = IsNew
                ? await QuickbooksService.CreateCustomer(_model)
                : await QuickbooksService.UpdateCustomer(_model);

            // Only status 200 counts as success. Any other code, including other 2xx codes such as
            // 201 or 204, takes the error branch below.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The panel is hidden before CustomerSaved is raised, so the parent's refresh runs
                // with the panel already closed.
                await _offcanvas.HideAsync();
                await CustomerSaved.InvokeAsync();
                MessengerService.AddInformation(IsNew ? "Quickbooks customer added successfully" : "Quickbooks customer updated successfully");
            }
            else
            {
                // The body is expected to map field names to message lists, for example
                // {"CompanyName": ["Required"]}. Keys are dropped and all messages are flattened
                // into one list. A body that is not JSON of this shape shows a general error.
                Dictionary<string, List<string>> messages = null;
                // ReadFromJsonAsync throws if the body is empty or is not a JSON object of string
                // lists. That failure is turned into the general error toast below.
                try
                {
                    messages = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                }
                catch (Exception)
                {
                    // Shown only when the body could not be parsed. A parsed body shows its field
                    // messages instead, with no toast.
                    MessengerService.AddError(IsNew ? "Unable to add Quickbooks customer" : "Unable to update Quickbooks customer");
                }
                // A body of literal JSON null leaves messages null, so nothing is shown. For
                // {"CompanyName":["Required"],"PrimaryPhone":["Invalid","Too long"]}, three lines
                // are added in that order.
                if (messages != null)
                    foreach (var item in messages)
                    {
                        _additionalErrors.AddRange(item.Value);
                    }
            }
        }

        /// <summary>
        /// Sends an invoice request for the current model's Id and handles the response the same
        /// way Save does. It reports into the same error list and raises the same CustomerSaved
        /// callback on success.
        /// </summary>
        private async Task CreateInvoice()
        {
            if (_model == null)
                return;

            // Builds a request with a single fixed sales line whose CustomerId comes from the
            // loaded model.
            var invoiceModel = new QuickbooksCreateInvoiceModel
            {
                CustomerId = _model.Id,
                SalesItems = new List<QuickbooksCreateInvoiceModel.SalesItemLine>
                {
                    new QuickbooksCreateInvoiceModel.SalesItemLine
                    {
                        Amount = 100,
                        Description = "Test",
                        LineNum = 1,
                        SalesItemLineDetail = new QuickbooksCreateInvoiceModel.SalesItemLineDetail
                        {
                            ItemRef = new QuickbooksCreateInvoiceModel.ItemRef
                            {
                                Name = "Test",
                                Value = "1"
                            },
                        }
                    }
                }
            };

            // Runs without EditForm validation, because the button is a plain click handler, not a
            // submit.
            var response = await QuickbooksService.CreateInvoice(invoiceModel);

            // Same success rule as Save: only 200 OK hides the panel and raises CustomerSaved.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await _offcanvas.HideAsync();
                await CustomerSaved.InvokeAsync();
                MessengerService.AddInformation("Quickbooks invoice created successfully");
            }
            else
            {
                // Same parsing as in Save: an unparseable body gives one general toast, and a
                // parsed dictionary adds every message to _additionalErrors.
                Dictionary<string, List<string>> messages = null;
                try
                {
                    messages = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                }
                catch (Exception)
                {
                    MessengerService.AddError("Unable to create Quickbooks invoice");
                }
                if (messages != null)
                    foreach (var item in messages)
                    {
                        _additionalErrors.AddRange(item.Value);
                    }
            }
        }

        /// <summary>
        /// Builds the layout wrapper, the authorization gate, and inside it the offcanvas with
        /// header, body and footer templates. The integer passed to each builder call is a fixed
        /// sequence number that the renderer uses to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // TelerikLayout wraps the whole component, and everything below is passed to it as
            // ChildContent.
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(layoutBuilder =>
            {
                // Sets the font for the content area of a Kendo editor inside a container with the
                // ProjectEditOffcanvas class.
                layoutBuilder.AddMarkupContent(2, "<style>\r\n        .ProjectEditOffcanvas div.k-editor-content div.k-content {\r\n            font-family: 'Figtree', sans-serif !important;\r\n        }\r\n    </style>\r\n    ");
                // AuthorizeView checks the named policy. The offcanvas exists only in the
                // Authorized fragment, so an unauthorized user never gets an _offcanvas reference.
                layoutBuilder.OpenComponent<AuthorizeView>(3);
                layoutBuilder.AddComponentParameter(4, "Policy", "Company User");
                layoutBuilder.AddAttribute(5, "Authorized", new RenderFragment<AuthenticationState>(authContext => authorizedBuilder =>
                {
                    authorizedBuilder.OpenComponent<HxOffcanvas>(6);
                    // Static backdrop means a click outside does not close the panel; it closes
                    // through Cancel, a successful save or a successful invoice.
                    authorizedBuilder.AddComponentParameter(7, "Size", OffcanvasSize.Large);
                    authorizedBuilder.AddComponentParameter(8, "Backdrop", OffcanvasBackdrop.Static);
                    authorizedBuilder.AddAttribute(9, "HeaderTemplate", new RenderFragment(headerBuilder =>
                    {
                        headerBuilder.OpenElement(10, "h5");
                        headerBuilder.AddAttribute(11, "class", "mb-0");
                        headerBuilder.AddContent(12, Title);
                        headerBuilder.CloseElement();
                    }));
                    authorizedBuilder.AddAttribute(13, "BodyTemplate", new RenderFragment(bodyBuilder =>
                    {
                        bodyBuilder.OpenComponent<HxCard>(14);
                        bodyBuilder.AddComponentParameter(15, "CssClass", "");
                        bodyBuilder.AddAttribute(16, "BodyTemplate", new RenderFragment(cardBuilder =>
                        {
                            // Draws the form and the error list only once a model is loaded. Until
                            // then the card stays empty, but the header and footer still render.
                            if (_model != null)
                            {
                                // The form's Model is _model, so each LoadDataAsync that assigns a
                                // new instance gives the form a new model.
                                cardBuilder.OpenComponent<EditForm>(17);
                                // The id links the footer's HxSubmit to this form, since the
                                // footer template sits outside the form element.
                                cardBuilder.AddComponentParameter(18, "id", "editForm");
                                cardBuilder.AddComponentParameter(19, "Model", _model);
                                // Save is wrapped as an EventCallback with this as receiver, so
                                // the component redraws after Save finishes, which is how new
                                // entries in _additionalErrors appear.
                                cardBuilder.AddComponentParameter(20, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(Save)));
                                cardBuilder.AddAttribute(21, "ChildContent", new RenderFragment<EditContext>(context => formBuilder =>
                                {
                                    // Checks the data-annotation attributes on
                                    // QuickbooksCustomerEditModel. Failures block OnValidSubmit
                                    // and show under each input in Regular message mode.
                                    formBuilder.OpenComponent<DataAnnotationsValidator>(22);
                                    formBuilder.CloseComponent();
                                    formBuilder.AddMarkupContent(23, "\r\n                                    ");
                                    formBuilder.OpenElement(24, "div");
                                    formBuilder.AddAttribute(25, "class", "row gy-2");

                                    formBuilder.OpenElement(26, "div");
                                    formBuilder.AddAttribute(27, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(28);
                                    formBuilder.AddComponentParameter(29, "Label", "Company Name");
                                    formBuilder.AddComponentParameter(30, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(31, "LabelCssClass", "text-muted small");
                                    // Each input receives a Value, a ValueChanged setter and a
                                    // ValueExpression, which together give two-way binding. The
                                    // expression identifies the model field so validation messages
                                    // attach to the right input.
                                    formBuilder.AddComponentParameter(32, "Value", _model.CompanyName);
                                    formBuilder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.CompanyName = value; }));
                                    formBuilder.AddComponentParameter(34, "ValueExpression", (Expression<Func<string>>)(() => _model.CompanyName));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(35, "\r\n                                        ");

                                    formBuilder.OpenElement(36, "div");
                                    formBuilder.AddAttribute(37, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(38);
                                    formBuilder.AddComponentParameter(39, "Label", "Contact First Name");
                                    formBuilder.AddComponentParameter(40, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(41, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(42, "Value", _model.GivenName);
                                    formBuilder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.GivenName = value; }));
                                    formBuilder.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => _model.GivenName));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(45, "\r\n                                        ");

                                    formBuilder.OpenElement(46, "div");
                                    formBuilder.AddAttribute(47, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(48);
                                    formBuilder.AddComponentParameter(49, "Label", "Contact Last Name");
                                    formBuilder.AddComponentParameter(50, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(51, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(52, "Value", _model.FamilyName);
                                    formBuilder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.FamilyName = value; }));
                                    formBuilder.AddComponentParameter(54, "ValueExpression", (Expression<Func<string>>)(() => _model.FamilyName));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(55, "\r\n                                        ");

                                    formBuilder.OpenElement(56, "div");
                                    formBuilder.AddAttribute(57, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(58);
                                    formBuilder.AddComponentParameter(59, "Label", "Billing Email");
                                    formBuilder.AddComponentParameter(60, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(61, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(62, "Value", _model.PrimaryEmailAddr);
                                    formBuilder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryEmailAddr = value; }));
                                    formBuilder.AddComponentParameter(64, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryEmailAddr));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(65, "\r\n                                        ");

                                    formBuilder.OpenElement(66, "div");
                                    formBuilder.AddAttribute(67, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(68);
                                    formBuilder.AddComponentParameter(69, "Label", "Company Phone");
                                    formBuilder.AddComponentParameter(70, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(71, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(72, "Value", _model.PrimaryPhone);
                                    formBuilder.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryPhone = value; }));
                                    formBuilder.AddComponentParameter(74, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryPhone));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(75, "\r\n                                        ");

                                    formBuilder.OpenElement(76, "div");
                                    formBuilder.AddAttribute(77, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(78);
                                    formBuilder.AddComponentParameter(79, "Label", "Address 1");
                                    formBuilder.AddComponentParameter(80, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(81, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(82, "Value", _model.PrimaryAddrLine1);
                                    formBuilder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryAddrLine1 = value; }));
                                    formBuilder.AddComponentParameter(84, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryAddrLine1));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(85, "\r\n                                        ");

                                    formBuilder.OpenElement(86, "div");
                                    formBuilder.AddAttribute(87, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(88);
                                    formBuilder.AddComponentParameter(89, "Label", "Address 2 (optional)");
                                    formBuilder.AddComponentParameter(90, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(91, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(92, "Value", _model.PrimaryAddrLine2);
                                    formBuilder.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryAddrLine2 = value; }));
                                    formBuilder.AddComponentParameter(94, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryAddrLine2));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(95, "\r\n                                        ");

                                    formBuilder.OpenElement(96, "div");
                                    formBuilder.AddAttribute(97, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(98);
                                    formBuilder.AddComponentParameter(99, "Label", "City");
                                    formBuilder.AddComponentParameter(100, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(101, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(102, "Value", _model.PrimaryAddrCity);
                                    formBuilder.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryAddrCity = value; }));
                                    formBuilder.AddComponentParameter(104, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryAddrCity));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(105, "\r\n                                        ");

                                    formBuilder.OpenElement(106, "div");
                                    formBuilder.AddAttribute(107, "class", "col-md-12");
                                    // A string-valued select over State items. The chosen value is
                                    // written to PrimaryAddrCountrySubDivisionCode.
                                    formBuilder.OpenComponent<HxSelect<string, State>>(108);
                                    formBuilder.AddComponentParameter(109, "Label", "State");
                                    // While _states is still null, the select shows NullDataText
                                    // instead of options.
                                    formBuilder.AddComponentParameter(110, "Data", _states);
                                    // With AutoSort off, the options keep the order in which the
                                    // service returned them.
                                    formBuilder.AddComponentParameter(111, "AutoSort", false);
                                    formBuilder.AddComponentParameter(112, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    // The option label is the state's Name, but the value stored
                                    // on the model is its Abbr, per the ValueSelector below. A
                                    // model holding an abbreviation that is not in the list
                                    // matches no option.
                                    formBuilder.AddComponentParameter(113, "TextSelector", new Func<State, string>(p => p.Name));
                                    formBuilder.AddComponentParameter(114, "ValueSelector", new Func<State, string>(p => p.Abbr));
                                    // Nullable allows an empty choice, shown as NullText, which
                                    // sets the model field to null.
                                    formBuilder.AddComponentParameter(115, "Nullable", true);
                                    formBuilder.AddComponentParameter(116, "NullText", "Select a state...");
                                    formBuilder.AddComponentParameter(117, "NullDataText", "Loading states...");
                                    formBuilder.AddComponentParameter(118, "LabelCssClass", "small text-muted");
                                    formBuilder.AddComponentParameter(119, "Value", _model.PrimaryAddrCountrySubDivisionCode);
                                    formBuilder.AddComponentParameter(120, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryAddrCountrySubDivisionCode = value; }));
                                    formBuilder.AddComponentParameter(121, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryAddrCountrySubDivisionCode));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(122, "\r\n                                        ");

                                    formBuilder.OpenElement(123, "div");
                                    formBuilder.AddAttribute(124, "class", "col-md-12");
                                    formBuilder.OpenComponent<HxInputText>(125);
                                    formBuilder.AddComponentParameter(126, "Label", "Zip");
                                    formBuilder.AddComponentParameter(127, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(128, "Value", _model.PrimaryAddrPostalCode);
                                    formBuilder.AddComponentParameter(129, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.PrimaryAddrPostalCode = value; }));
                                    formBuilder.AddComponentParameter(130, "ValueExpression", (Expression<Func<string>>)(() => _model.PrimaryAddrPostalCode));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();
                                    formBuilder.AddMarkupContent(131, "\r\n                                        ");

                                    formBuilder.OpenElement(132, "div");
                                    formBuilder.AddAttribute(133, "class", "col-md-12");
                                    // Notes uses a four-row text area; its binding follows the
                                    // same pattern as the text inputs.
                                    formBuilder.OpenComponent<HxInputTextArea>(134);
                                    formBuilder.AddComponentParameter(135, "rows", "4");
                                    formBuilder.AddComponentParameter(136, "Label", "Notes");
                                    formBuilder.AddComponentParameter(137, "ValidationMessageMode", ValidationMessageMode.Regular);
                                    formBuilder.AddComponentParameter(138, "LabelCssClass", "text-muted small");
                                    formBuilder.AddComponentParameter(139, "Value", _model.Notes);
                                    formBuilder.AddComponentParameter(140, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.Notes = value; }));
                                    formBuilder.AddComponentParameter(141, "ValueExpression", (Expression<Func<string>>)(() => _model.Notes));
                                    formBuilder.CloseComponent();
                                    formBuilder.CloseElement();

                                    formBuilder.CloseElement();
                                }));
                                cardBuilder.CloseComponent();
                                // Drawn after the EditForm but inside the card. The loop reuses
                                // sequence numbers 167 to 169 for each message, which is how fixed
                                // sequence numbers behave inside loops.
                                foreach (var error in _additionalErrors)
                                {
                                    cardBuilder.OpenElement(167, "div");
                                    cardBuilder.AddAttribute(168, "class", "text-danger small mt-2");
                                    cardBuilder.AddContent(169, error);
                                    cardBuilder.CloseElement();
                                }
                            }
                        }));
                        bodyBuilder.CloseComponent();
                    }));
                    // The footer stays visible even when _model is null. It holds Cancel, the
                    // submit button and Create Invoice.
                    authorizedBuilder.AddAttribute(142, "FooterTemplate", new RenderFragment(footerBuilder =>
                    {
                        footerBuilder.OpenElement(143, "div");
                        footerBuilder.AddAttribute(144, "class", "w-100");
                        footerBuilder.AddMarkupContent(145, "<div style=\"float: left;\"></div>\r\n                        ");
                        footerBuilder.OpenElement(146, "div");
                        footerBuilder.AddAttribute(147, "style", "float: right;");
                        footerBuilder.OpenComponent<HxButton>(148);
                        footerBuilder.AddComponentParameter(149, "Color", ThemeColor.Secondary);
                        footerBuilder.AddComponentParameter(150, "Text", "Cancel");
                        // Cancel only hides the panel; _model and _additionalErrors stay as they
                        // are until the next AddEditAsync.
                        footerBuilder.AddComponentParameter(151, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
                        footerBuilder.CloseComponent();
                        footerBuilder.AddMarkupContent(152, "\r\n                            ");
                        // HxSubmit sits outside the form and submits it through FormId, so a click
                        // runs validation and then Save.
                        footerBuilder.OpenComponent<HxSubmit>(153);
                        footerBuilder.AddComponentParameter(154, "FormId", "editForm");
                        footerBuilder.AddComponentParameter(155, "Color", ThemeColor.Primary);
                        footerBuilder.AddAttribute(156, "ChildContent", new RenderFragment(submitBuilder =>
                        {
                            // The label depends on whether the loaded model has an Id, not on
                            // IsNew: "Create" for a model without an Id, "Save" otherwise.
                            submitBuilder.AddContent(157, _model.Id == null ? "Create" : "Save");
                        }));
                        footerBuilder.CloseComponent();
                        footerBuilder.AddMarkupContent(158, "\r\n                            ");
                        footerBuilder.OpenComponent<HxButton>(159);
                        footerBuilder.AddComponentParameter(160, "Color", ThemeColor.Secondary);
                        footerBuilder.AddComponentParameter(161, "Text", "Create Invoice");
                        // Wrapped with this as receiver, like Save, so the component redraws when
                        // CreateInvoice completes.
                        footerBuilder.AddComponentParameter(162, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CreateInvoice)));
                        footerBuilder.CloseComponent();
                        footerBuilder.CloseElement();
                        footerBuilder.CloseElement();
                    }));
                    // Captures the offcanvas instance after each render of the Authorized branch;
                    // the methods that show or hide the panel rely on this field.
                    authorizedBuilder.AddComponentReferenceCapture(163, value => _offcanvas = (HxOffcanvas)value);
                    authorizedBuilder.CloseComponent();
                }));
                // Users who fail the policy get RedirectTo with "/" instead of the panel.
                layoutBuilder.AddAttribute(164, "NotAuthorized", new RenderFragment<AuthenticationState>(authContext => notAuthorizedBuilder =>
                {
                    notAuthorizedBuilder.OpenComponent<RedirectTo>(165);
                    notAuthorizedBuilder.AddComponentParameter(166, "Url", "/");
                    notAuthorizedBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Supplies the render mode named by the attribute on the component class.
        /// </summary>
        private sealed class __PrivateComponentRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// The false argument turns prerendering off, so the component renders only once it is
            /// running in WebAssembly. A new mode object is created each time Mode is read.
            /// </summary>
            private static IComponentRenderMode ModeImpl => new InteractiveWebAssemblyRenderMode(false);
            public override IComponentRenderMode Mode => ModeImpl;
        }
    }
#pragma warning restore 1591
}
