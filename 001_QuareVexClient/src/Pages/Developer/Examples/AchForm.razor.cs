/*
 * Renders an ACH debit authorization page as a Blazor component built directly with
 * RenderTreeBuilder: a customer, payment and bank form while the authorization is new, then a
 * read-only summary after a successful save. Every input binds to the one EX_AchAuthorization held
 * in _achFormModel, and wrapper properties keep checking/savings and business/personal set as
 * opposites. Committing a nine-digit routing number runs a local weighted checksum and, if it
 * passes, a bank lookup through AchService whose result sets the bank name text and whether Submit
 * is enabled. Submit saves through AchService and, on HTTP 200, replaces the model with the
 * server's copy and clears _isNew, so the next render shows the summary.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Developer.Examples
{
    using Havit.Blazor.Components.Web;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using QuareVex.Client;
    using QuareVex.Client.Layouts;
    using QuareVex.Client.Services.Api.Examples;
    using QuareVex.Shared.Models;
    using QuareVex.Shared.Entities.Examples;
    using System.Linq.Expressions;
    using System.Net;
    using BlazorAnimate;
    using QuareVex.Shared.Models.Examples;
    using System.Net.Http.Json;
    using Telerik.Blazor.Components;

    [Microsoft.AspNetCore.Components.Layout(typeof(MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/developer/examples/achform")]
    [AchForm.NoPrerenderWebAssemblyRenderMode]
    public class AchForm : ComponentBase
    {
        [Inject] IHxMessengerService MessengerService { get; set; }
        [Inject] EX_AchService AchService { get; set; }
        [Inject] StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }
        /// <summary>
        /// The single model that every input, the submit handler and the summary read and write; it
        /// is created in OnInitializedAsync and swapped for the server's copy after a successful
        /// save.
        /// </summary>
        private EX_AchAuthorization _achFormModel;
        private TelerikSignature _signatureRef;
        public TelerikSignature SignatureRef { get; set; }
        public string Color { get; set; }
        public string BackgroundColor { get; set; }
        public bool HideLine { get; set; }
        public bool Smooth { get; set; }
        public double StrokeWidth { get; set; } = 1.0;
        public double PopupScale { get; set; } = 2.0;
        /// <summary>
        /// Chooses between the form and the summary in RenderPage; it is set to false only after a
        /// save returns HTTP 200.
        /// </summary>
        private bool _isNew = true;
        private HxButton _btnSubmit;
        /// <summary>
        /// Bound to the Submit button's Enabled parameter. It starts false and turns true only when
        /// the bank lookup answers with code 200, so a form whose routing number has not passed the
        /// lookup cannot be submitted.
        /// </summary>
        private bool _submitEnabled;
        /// <summary>
        /// Text shown under the routing number input and again on the summary; an empty value hides
        /// the span, and _bankNameClass picks muted or danger styling for it.
        /// </summary>
        private string _bankName = "";
        private string _bankNameClass = "text-muted";
        /// <summary>
        /// Options for the frequency select; the list order is kept on screen because AutoSort is
        /// turned off there.
        /// </summary>
        private readonly List<string> _frequencies = new()
        {
            "Weekly",
            "Monthly",
            "One Time"
        };

        /// <summary>
        /// Checkbox wrapper that writes both flags, so ticking Checking clears Savings and the
        /// reverse, keeping exactly one account type set after any change made through these
        /// wrappers.
        /// </summary>
        private bool IsChecking {
            get => _achFormModel.IsChecking == true;
            set {
                _achFormModel.IsChecking = value;
                _achFormModel.IsSavings = !value;
            }
        }
        
        private bool IsSavings {
            get => _achFormModel.IsSavings == true;
            set {
                _achFormModel.IsChecking = !value;
                _achFormModel.IsSavings = value;
            }
        }
        
        /// <summary>
        /// Same pairing for customer type: setting Business writes Personal as its opposite, so the
        /// two checkboxes act like a radio pair.
        /// </summary>
        private bool IsBusiness {
            get => _achFormModel.IsBusiness == true;
            set {
                _achFormModel.IsBusiness = value;
                _achFormModel.IsPersonal = !value;
            }
        }
        
        private bool IsPersonal {
            get => _achFormModel.IsPersonal == true;
            set {
                _achFormModel.IsBusiness = !value;
                _achFormModel.IsPersonal = value;
            }
        }
        
        protected override async Task OnInitializedAsync()
        {
            // Stamps the id, creation time and signature time once per component instance and
            // defaults the account type to checking; the disabled Date field later shows this
            // signature time.
            _achFormModel = new EX_AchAuthorization()
            {
                SignatureDateTimeUtc = DateTime.UtcNow,
                Id = Guid.NewGuid().ToString(),
                DateCreatedUtc = DateTime.UtcNow,
                IsChecking = true
            };
            
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Runs only through the EditForm's OnValidSubmit, so DataAnnotations validation on the
        /// model has already passed before the save is sent.
        /// </summary>
        async Task Submit()
        {
            var response = await AchService.SaveAch(_achFormModel);
            // Any status other than 200, including other success codes, takes the error branch and
            // leaves the form on screen with its entries.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("ACH form submitted successfully");
                var achResponse= await response.Content.ReadFromJsonAsync<EX_AchAuthorization>();
                // The deserialized server copy replaces the local model, so the summary shows what
                // the server returned, such as the id used as the confirmation number.
                _achFormModel = achResponse;
                _isNew = false;
            }
            else
            {
                MessengerService.AddError("Error submitting ACH authorization form. Please try again.");
            }
        }
     

        /// <summary>
        /// Checks a routing number with the weighted checksum that ABA routing numbers use: the
        /// nine digits are weighted 3, 7, 1 repeating, and the weighted sum must be a multiple of
        /// 10.
        /// </summary>
        public bool RoutingNumberIsAuthentic(string routingNumber )
        {
            // Rejects null, empty, anything under nine characters, and any character that is not
            // an ASCII digit, so the Convert calls below always see single digits 0 to 9. A longer
            // all-digit string passes this test, and only its first nine digits are weighed.
            if (string.IsNullOrEmpty(routingNumber) || routingNumber.Length < 9 || !routingNumber.All(char.IsAsciiDigit))
            {
                return false;
            }

            // Worked example for 123456780: 3·1+7·2+3 = 20, 3·4+7·5+6 = 53, 3·7+7·8+0 = 77, for a
            // total of 150, which ends in 0, so the number passes.
            int n = 0;
            n += 3 * Convert.ToInt32(routingNumber.Substring(0, 1));
            n += 7 * Convert.ToInt32(routingNumber.Substring(1, 1));
            n += 1 * Convert.ToInt32(routingNumber.Substring(2, 1));

            n += 3 * Convert.ToInt32(routingNumber.Substring(3, 1));
            n += 7 * Convert.ToInt32(routingNumber.Substring(4, 1));
            n += 1 * Convert.ToInt32(routingNumber.Substring(5, 1));

            n += 3 * Convert.ToInt32(routingNumber.Substring(6, 1));
            n += 7 * Convert.ToInt32(routingNumber.Substring(7, 1));
            n += 1 * Convert.ToInt32(routingNumber.Substring(8, 1));

            return (n % 10 == 0);
        }

        /// <summary>
        /// Asks the service for the bank behind the current routing number and updates the bank
        /// name, its style and the submit flag from the reply.
        /// </summary>
        public async Task GetBankFromAch()
        {
           var response = await AchService.GetBankInfo(_achFormModel.RoutingNumber);

           // Only code 200 counts as a known bank; any other code shows the invalid-routing
           // message and disables Submit, even if the checksum passed.
           if (response.code == 200)
           {
               _bankNameClass = "text-muted";
               _bankName = response.customer_name;
               _submitEnabled = true;
           }
           else
           {
               _submitEnabled = false;
               _bankNameClass = "text-danger";
               _bankName = "Invalid Routing Number";
           }
           // Needed because this runs without being awaited from the RoutingSearchText setter, so
           // the render that follows the input change can happen before the lookup finishes; this
           // call redraws with the result.
           StateHasChanged();
        }
        
        /// <summary>
        /// Bridge between the routing input and the model. Reading a null number gives an empty
        /// string, and each committed value both stores the number and decides whether to look up
        /// the bank.
        /// </summary>
        private string RoutingSearchText
        {
            get => _achFormModel.RoutingNumber ?? "";
            set
            {
                _achFormModel.RoutingNumber = value;
                // Exactly nine characters triggers validation. For example, 123456780 passes the
                // checksum and starts a lookup, while 123456789 gives a weighted sum of 156 and
                // shows the invalid message at once.
                if (value.Length == 9)
                {
                    var isAuthentic = RoutingNumberIsAuthentic(value);
                    if (isAuthentic)
                    {
                        // The returned task is not awaited, so the setter returns right away and
                        // the lookup updates the page on its own when it completes.
                        GetBankFromAch();
                    }
                    else
                    {
                        _submitEnabled = false;
                        _bankNameClass = "text-danger";
                        _bankName = "Invalid Routing Number";
                    }
                }
                else
                {
                    // Any other length clears the bank text and disables Submit, so editing a good
                    // number down to eight digits turns Submit off again.
                    _submitEnabled = false;
                    _bankNameClass = "text-muted";
                    _bankName = "";
                }
            }
        }

        /// <summary>
        /// Wraps the whole page in a TelerikLayout component, passing RenderPage as its child
        /// content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPage);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws the breadcrumb row, then either the animated form card or the animated summary
        /// card depending on _isNew.
        /// </summary>
        private void RenderPage(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md");
            builder.OpenComponent<HxBreadcrumb>(4);
            builder.AddComponentParameter(5, "Divider", ">");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderBreadcrumbItems);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The two branches use separate sequence ranges (7–11 and 12–21), so Blazor's diff
            // treats the form and the summary as different content when _isNew flips, rather than
            // reusing one Animate for the other.
            if (_isNew)
            {
                builder.OpenComponent<Animate>(7);
                builder.AddComponentParameter(8, "Animation", Animations.SlideRight);
                builder.AddComponentParameter(9, "Duration", (TimeSpan?)TimeSpan.FromSeconds(1));
                builder.AddComponentParameter(10, "Delay", (TimeSpan?)TimeSpan.FromSeconds(0.5));
                builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderFormCard);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "row");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "col-md-8");
                builder.OpenComponent<Animate>(16);
                builder.AddComponentParameter(17, "Animation", Animations.FlipUp);
                builder.AddComponentParameter(18, "Duration", (TimeSpan?)TimeSpan.FromSeconds(1));
                builder.AddComponentParameter(19, "Delay", (TimeSpan?)TimeSpan.FromSeconds(0.5));
                builder.AddAttribute(20, "ChildContent", (RenderFragment)RenderSummaryCard);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(21, "<div class=\"col-md-4\"></div>");
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Static because it draws only fixed links; the last item has no Href and is marked Active
        /// as the current page.
        /// </summary>
        private static void RenderBreadcrumbItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxBreadcrumbItem>(0);
            builder.AddComponentParameter(1, "Href", "/developer");
            builder.AddComponentParameter(2, "Text", "Developer");
            builder.CloseComponent();
            builder.OpenComponent<HxBreadcrumbItem>(3);
            builder.AddComponentParameter(4, "Href", "/developer/examples");
            builder.AddComponentParameter(5, "Text", "Examples");
            builder.CloseComponent();
            builder.OpenComponent<HxBreadcrumbItem>(6);
            builder.AddComponentParameter(7, "Text", "ACH Form");
            builder.AddComponentParameter(8, "Active", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Places the form card in an eight-column cell with an empty four-column cell beside it,
        /// the same layout the summary branch uses.
        /// </summary>
        private void RenderFormCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-8");
            builder.OpenComponent<HxCard>(4);
            builder.AddAttribute(5, "BodyTemplate", (RenderFragment)RenderFormBody);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(6, "<div class=\"col-md-4\"></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the fixed billing header and section title, then an EditForm bound to
        /// _achFormModel whose valid submit calls Submit.
        /// </summary>
        private void RenderFormBody(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0,
                "<div class=\"row\"><div class=\"col-md-4\"><h5>Example Billing Co.</h5> " +
                "<span>100 Main St, Ste 1</span><br> " +
                "<span>Springfield, ST  00000</span><br> " +
                "<div style=\"margin-top: 20px;\"><span>1 (555) 010-0000</span><br> " +
                "<span>billing@company.example</span><br></div></div> " +
                "<div class=\"col-md-4\"></div> " +
                "<div class=\"col-md-4\" style=\"text-align: right;\"><img alt=\"ach graphic\" src=\"images/ach-graphic.png\" height=\"160\" width=\"160\"></div></div>");
            builder.AddMarkupContent(1, "<div class=\"row\" style=\"margin-top: 20px;\"><div class=\"col-md\"><h6>CUSTOMER INFORMATION</h6></div></div>");
            builder.OpenComponent<EditForm>(2);
            builder.AddComponentParameter(3, "Model", _achFormModel);
            builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
            // The form's EditContext argument is ignored; each render just returns
            // RenderFormFields, which reads the current model fields directly.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormFields));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds every input of the form. Each field passes Value, ValueChanged and
        /// ValueExpression, so values flow into _achFormModel and validation messages can find the
        /// matching model member.
        /// </summary>
        private void RenderFormFields(RenderTreeBuilder builder)
        {
            // Applies the data-annotation attributes on the model during EditForm validation;
            // without it OnValidSubmit would fire with no rule checks.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            RenderTextInput(builder, 3, "col-md-6", "Name", _achFormModel.Name, value => _achFormModel.Name = value, () => _achFormModel.Name);
            RenderTextInput(builder, 4, "col-md-6", "Email", _achFormModel.Email, value => _achFormModel.Email = value, () => _achFormModel.Email);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.AddAttribute(7, "style", "margin-top: 4px;");
            RenderTextInput(builder, 8, "col-md-6", "Address", _achFormModel.Address, value => _achFormModel.Address = value, () => _achFormModel.Address);
            RenderTextInput(builder, 9, "col-md-6", "City", _achFormModel.City, value => _achFormModel.City = value, () => _achFormModel.City);
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.AddAttribute(12, "style", "margin-top: 4px;");
            RenderTextInput(builder, 13, "col-md-3", "State", _achFormModel.State, value => _achFormModel.State = value, () => _achFormModel.State);
            RenderTextInput(builder, 14, "col-md-3", "Zip code", _achFormModel.Zip, value => _achFormModel.Zip = value, () => _achFormModel.Zip);
            // These checkboxes bind through the IsBusiness and IsPersonal wrappers instead of the
            // model fields, so ticking one unticks the other.
            RenderCheckbox(builder, 15, "Business", IsBusiness, value => IsBusiness = value, () => IsBusiness);
            RenderCheckbox(builder, 16, "Personal", IsPersonal, value => IsPersonal = value, () => IsPersonal);
            builder.AddMarkupContent(17, "<div class=\"col-md-2\"></div>");
            builder.CloseElement();

            builder.AddMarkupContent(18, "<div class=\"row\" style=\"margin-top: 4px;\"><div class=\"col-md\"><h6>PAYMENT DETAILS</h6></div></div>");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-md-3");
            // Decimal input limited to two decimal places for the payment amount; an empty field
            // leaves Amount null.
            builder.OpenComponent<HxInputNumber<decimal?>>(23);
            builder.AddComponentParameter(24, "Decimals", (int?)2);
            builder.AddComponentParameter(25, "Label", "Amount");
            builder.AddComponentParameter(26, "LabelType", (LabelType?)LabelType.Floating);
            builder.AddComponentParameter(27, "Value", _achFormModel.Amount);
            builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _achFormModel.Amount = value));
            builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<decimal?>>)(() => _achFormModel.Amount));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-md-3");
            // String select whose text and value are the same item, so the stored Frequency is the
            // displayed word. Nullable with NullText makes Frequency act as the empty placeholder
            // choice.
            builder.OpenComponent<HxSelect<string, string>>(32);
            builder.AddComponentParameter(33, "Data", (IEnumerable<string>)_frequencies);
            builder.AddComponentParameter(34, "AutoSort", false);
            builder.AddComponentParameter(35, "TextSelector", (Func<string, string>)(p => p));
            builder.AddComponentParameter(36, "ValueSelector", (Func<string, string>)(p => p));
            builder.AddComponentParameter(37, "Nullable", (bool?)true);
            builder.AddComponentParameter(38, "NullText", "Frequency");
            builder.AddComponentParameter(39, "NullDataText", "Loading...");
            builder.AddComponentParameter(40, "style", "height: 58px;");
            builder.AddComponentParameter(41, "Value", _achFormModel.Frequency);
            builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _achFormModel.Frequency = value));
            builder.AddComponentParameter(43, "ValueExpression", (Expression<Func<string>>)(() => _achFormModel.Frequency));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-md-3");
            // MinDate stops picking a processing date earlier than the local date at render time.
            builder.OpenComponent<HxInputDate<DateTime?>>(46);
            builder.AddComponentParameter(47, "Label", "Process Date");
            builder.AddComponentParameter(48, "MinDate", (DateTime?)DateTime.Today);
            builder.AddComponentParameter(49, "LabelType", (LabelType?)LabelType.Floating);
            builder.AddComponentParameter(50, "Value", _achFormModel.ProcessingDate);
            builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _achFormModel.ProcessingDate = value));
            builder.AddComponentParameter(52, "ValueExpression", (Expression<Func<DateTime?>>)(() => _achFormModel.ProcessingDate));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col-md-3");
            builder.OpenComponent<HxInputNumber<int?>>(55);
            builder.AddComponentParameter(56, "Decimals", (int?)0);
            builder.AddComponentParameter(57, "Label", "No. of installments");
            builder.AddComponentParameter(58, "LabelType", (LabelType?)LabelType.Floating);
            builder.AddComponentParameter(59, "Value", _achFormModel.NumberOfInstallments);
            builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => _achFormModel.NumberOfInstallments = value));
            builder.AddComponentParameter(61, "ValueExpression", (Expression<Func<int?>>)(() => _achFormModel.NumberOfInstallments));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(62, "<div class=\"row\" style=\"margin-top: 4px;\"><div class=\"col-md\"><h6>TERMS</h6></div></div>");
            builder.AddMarkupContent(63,
                "<div class=\"row\"><div class=\"col-md small\"><strong>Authorization</strong> " +
                "<p>I authorize the above business to debit my bank account as outlined in the payment terms of this agreement.</p> " +
                "<strong>Recourse</strong> " +
                "<p>I/we have certain recourse rights if any debit does not comply with this agreement. For example, I/we have the right to receive reimbursement for any ACH that is not authorized or is not consistent with this ACH Agreement. I understand that this authorization will remain in affect until it is canceled in writing and I agree to notify the above business of least 15 days in advance to any changes. </p> " +
                "<p>To obtain more information about your recourse rights, you con visit www.nocha.org</p></div></div>");
            builder.AddMarkupContent(64, "<div class=\"row\"><div class=\"col-md\"><h6>AUTHORIZATION</h6></div></div>");

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "row");

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "col-md-4");
            builder.OpenComponent<HxInputText>(69);
            builder.AddComponentParameter(70, "Label", "Routing No.");
            // OnChange binding commits the routing number only when the field changes and loses
            // focus, not on each keystroke, so the checksum and lookup run once per committed
            // edit.
            builder.AddComponentParameter(71, "BindEvent", BindEvent.OnChange);
            builder.AddComponentParameter(72, "LabelType", (LabelType?)LabelType.Floating);
            builder.AddComponentParameter(73, "Value", RoutingSearchText);
            builder.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => RoutingSearchText = value));
            builder.AddComponentParameter(75, "ValueExpression", (Expression<Func<string>>)(() => RoutingSearchText));
            builder.CloseComponent();
            // The status span is drawn only when there is text, so an unfinished number shows
            // nothing below the input.
            if (!string.IsNullOrEmpty(_bankName))
            {
                builder.OpenElement(76, "span");
                builder.AddAttribute(77, "style", "font-size: .8em;");
                builder.AddAttribute(78, "class", _bankNameClass);
                builder.AddContent(79, _bankName);
                builder.CloseElement();
            }
            builder.CloseElement();

            RenderTextInput(builder, 80, "col-md-4", "Account No.", _achFormModel.AccountNumber, value => _achFormModel.AccountNumber = value, () => _achFormModel.AccountNumber);
            // Account type checkboxes go through IsChecking and IsSavings, which write both model
            // flags on every change.
            RenderCheckbox(builder, 81, "Checking", IsChecking, value => IsChecking = value, () => IsChecking);
            RenderCheckbox(builder, 82, "Savings", IsSavings, value => IsSavings = value, () => IsSavings);

            builder.CloseElement();

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "row");
            builder.AddAttribute(85, "style", "margin-top: 4px;");

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "col-md-4");
            builder.OpenComponent<HxInputDate<DateTime?>>(88);
            builder.AddComponentParameter(89, "Label", "Date");
            // Disabled, so this only displays the signature time set when the model was created.
            builder.AddComponentParameter(90, "Enabled", (bool?)false);
            builder.AddComponentParameter(91, "Value", _achFormModel.SignatureDateTimeUtc);
            builder.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _achFormModel.SignatureDateTimeUtc = value));
            builder.AddComponentParameter(93, "ValueExpression", (Expression<Func<DateTime?>>)(() => _achFormModel.SignatureDateTimeUtc));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "col-md-8");
            builder.AddMarkupContent(96, "<label>Signature</label>");
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "style", "margin-top: 8px;");
            // Signature pad whose drawn image is stored in the model as a Base64 string; its look
            // comes from the component's public properties, including StrokeWidth 1.0 and
            // PopupScale 2.0 by default.
            builder.OpenComponent<TelerikSignature>(99);
            builder.AddComponentParameter(100, "Width", "500px");
            builder.AddComponentParameter(101, "Height", "200px");
            builder.AddComponentParameter(102, "Color", Color);
            builder.AddComponentParameter(103, "BackgroundColor", BackgroundColor);
            builder.AddComponentParameter(104, "HideLine", (bool?)HideLine);
            builder.AddComponentParameter(105, "Smooth", (bool?)Smooth);
            builder.AddComponentParameter(106, "StrokeWidth", (double?)StrokeWidth);
            builder.AddComponentParameter(107, "PopupScale", (double?)PopupScale);
            builder.AddComponentParameter(108, "Value", _achFormModel.SignatureBase64);
            builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _achFormModel.SignatureBase64 = value));
            builder.AddComponentParameter(110, "ValueExpression", (Expression<Func<string>>)(() => _achFormModel.SignatureBase64));
            // Keeps a reference to the rendered signature component in _signatureRef each time it
            // renders.
            builder.AddComponentReferenceCapture(111, component => _signatureRef = (TelerikSignature)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "row");
            builder.AddAttribute(114, "style", "margin-top: 20px;");
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "col-md");
            builder.AddAttribute(117, "style", "text-align: right;");
            builder.OpenComponent<HxSubmit>(118);
            builder.AddComponentParameter(119, "Color", (ThemeColor?)ThemeColor.Success);
            builder.AddComponentParameter(120, "Text", "Submit");
            // The button stays disabled until a routing number passes both the checksum and the
            // bank lookup.
            builder.AddComponentParameter(121, "Enabled", (bool?)_submitEnabled);
            builder.AddComponentReferenceCapture(122, component => _btnSubmit = (HxSubmit)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Shared text input helper. OpenRegion gives the caller's sequence number to the whole
        /// block, so inner numbers can restart at 0 on every call without clashing in Blazor's
        /// diff.
        /// </summary>
        private void RenderTextInput(RenderTreeBuilder builder, int sequence, string columnClass, string label, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenComponent<HxInputText>(2);
            builder.AddComponentParameter(3, "Label", label);
            builder.AddComponentParameter(4, "LabelType", (LabelType?)LabelType.Floating);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Checkbox helper with the same region scheme; every checkbox sits in a two-column cell
        /// padded down to line up with floating-label inputs.
        /// </summary>
        private void RenderCheckbox(RenderTreeBuilder builder, int sequence, string text, bool value, Action<bool> valueChanged, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-2");
            builder.AddAttribute(2, "style", "padding-top: 24px;");
            builder.OpenComponent<HxCheckbox>(3);
            builder.AddComponentParameter(4, "Text", text);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Summary card with a fixed thank-you header; its body comes from RenderSummaryBody.
        /// </summary>
        private void RenderSummaryCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxCard>(0);
            builder.AddAttribute(1, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(0, "<h4>Thank You!</h4>")));
            builder.AddAttribute(2, "BodyTemplate", (RenderFragment)RenderSummaryBody);
            builder.CloseComponent();
        }

        private void RenderSummaryBody(RenderTreeBuilder builder)
        {
            // Guards against a null model, as happens when the save response body deserializes to
            // null; the card then shows only its header.
            if (_achFormModel == null)
            {
                return;
            }

            builder.AddMarkupContent(0, "<div class=\"row\"><div class=\"col-md\"><p>Your ACH authorization and payment(s) have been submitted. Please contact us at billing@company.example with any questions.</p></div></div>");
            RenderDetailRow(builder, 1, "Ach Confirmation #", _achFormModel.Id);
            RenderDetailRow(builder, 2, "Name", _achFormModel.Name);
            RenderDetailRow(builder, 3, "Email", _achFormModel.Email);
            RenderDetailRow(builder, 4, "Address", _achFormModel.Address);
            // An empty label makes a blank left column, so the city, state and zip line sits under
            // Address as its continuation.
            RenderDetailRow(builder, 5, "", $"{_achFormModel.City}, {_achFormModel.State}  {_achFormModel.Zip}");
            // Reads the raw model flags; when neither flag is true the summary shows Business.
            RenderDetailRow(builder, 6, "Type", content => content.AddMarkupContent(0, _achFormModel.IsPersonal ? "<span>Personal</span>" : "<span>Business</span>"));
            // Currency and date formats follow the current culture and the MM/dd/yyyy pattern; a
            // null value becomes a null string and the cell stays empty.
            RenderDetailRow(builder, 7, "Amount", _achFormModel.Amount?.ToString("C"), "margin-top: 40px;");
            RenderDetailRow(builder, 8, "Frequency", _achFormModel.Frequency);
            RenderDetailRow(builder, 9, "Processing Date", _achFormModel.ProcessingDate?.ToString("MM/dd/yyyy"));
            RenderDetailRow(builder, 10, "No. of installments", _achFormModel.NumberOfInstallments?.ToString());
            // Bank name comes from the component field, not the model, so it shows whatever the
            // last lookup set.
            RenderDetailRow(builder, 11, "Bank Name", _bankName, "margin-top: 30px;");
            RenderDetailRow(builder, 12, "Bank Routing No.", _achFormModel.RoutingNumber);
            RenderDetailRow(builder, 13, "Account No.", _achFormModel.AccountNumber);
            RenderDetailRow(builder, 14, "Account Type", content => content.AddMarkupContent(0, _achFormModel.IsChecking ? "<span>Checking</span>" : "<span>Savings</span>"));
        }

        /// <summary>
        /// String overload that wraps the value in a fragment using AddContent, so the text is
        /// HTML-encoded rather than parsed as markup.
        /// </summary>
        private static void RenderDetailRow(RenderTreeBuilder builder, int sequence, string label, string value, string style = null)
        {
            RenderDetailRow(builder, sequence, label, content => content.AddContent(0, value), style);
        }

        /// <summary>
        /// Draws one label/value row inside its own region, so callers number rows 1, 2, 3 while
        /// inner sequence numbers restart at 0.
        /// </summary>
        private static void RenderDetailRow(RenderTreeBuilder builder, int sequence, string label, RenderFragment value, string style = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            // The style attribute is added only when given; the Amount and Bank Name rows use it
            // to open a spaced group.
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            // The label is put straight into markup unencoded; every caller here passes a fixed
            // label.
            builder.AddMarkupContent(3, string.IsNullOrEmpty(label)
                ? "<div class=\"col-md-4\"></div>"
                : $"<div class=\"col-md-4\"><strong>{label}</strong></div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-md-8");
            builder.AddContent(6, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Render mode attribute for this class: interactive WebAssembly with prerendering turned
        /// off, so the page is never first rendered on the server.
        /// </summary>
        private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}

#pragma warning restore 1591
