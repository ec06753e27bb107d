/*
 * Lets a user email a notification about one test suite to recipients picked from a client's users
 * and contacts, inside a slide-out panel. A parent holds a reference to the component and calls
 * Show with a test suite id. Show resets the filters and the model, loads the suite, client,
 * project, contacts and users, builds the recipient list, prefills subject and body, and then
 * opens the panel. The filter switches rebuild the recipient list from the already loaded data. A
 * valid form submit sends the model through TestSuiteService and, on HTTP 200, closes the panel
 * and raises Closed. The render tree is written by hand and shows the panel only to users who meet
 * the "Company User" policy.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using QuareVex.Shared.Models.ClientContacts;
using QuareVex.Shared.Models.TestSuites;
using QuareVex.Shared.Models.Users;

namespace QuareVex.Client.Pages.TestSuites;

/// <summary>
/// The nested attribute at the end of the class sets the render mode to interactive WebAssembly
/// with prerendering turned off, so the component renders only in the browser.
/// </summary>
[EmailTestSuiteOffcanvas.WebAssemblyWithoutPrerendering]
public class EmailTestSuiteOffcanvas : ComponentBase
{
    [Inject] private TestSuiteService TestSuiteService { get; set; }
    [Inject] private UserService UserService { get; set; }
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Set by the component reference capture in RenderOffcanvas, so it stays null until the panel
    /// has rendered once, and also whenever the AuthorizeView renders its empty NotAuthorized
    /// branch.
    /// </summary>
    private HxOffcanvas _offcanvas;

    /// <summary>
    /// Bound to the EditForm; Targets holds the ticked recipients and is sent as-is by Submit. Show
    /// replaces the whole instance, so nothing carries over from a previous opening.
    /// </summary>
    public TestSuiteEmailModel _model { get; set; } = new();

    /// <summary>
    /// Candidate recipients shown in the checkbox list, produced only by BuildAvailableEmailTargets
    /// from the two lists below.
    /// </summary>
    private List<TestSuiteEmailTargetModel> _availablEmailTargetModels = [];

    /// <summary>
    /// Raw per-client data filled by LoadClientContacts and LoadClientUsers; the switches only
    /// change which of these are copied into the candidate list, without reloading.
    /// </summary>
    private List<ClientContactViewModel> _clientContacts = [];
    private List<UserViewModel> _clientUsers = [];
    
    /// <summary>
    /// Raised only after a send returns HTTP 200; Cancel hides the panel without raising it.
    /// </summary>
    [Parameter]
    public EventCallback Closed { get; set; }

    /// <summary>
    /// Drives the loader overlay in RenderOffcanvasBody.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Switch defaults, restored by Show on each opening: client users on, limited to the project,
    /// contacts off.
    /// </summary>
    private bool _showClientUsers = true;
    private bool _showUsersOnlyAssignedToProject = true;
    private bool _showClientContacts = false;
    /// <summary>
    /// Disables the submit button while EmailTestSuite is in flight.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Read by the "only assigned to project" filter, so it must be set by LoadData before the list
    /// is built.
    /// </summary>
    private string _projectId;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The filters and Targets are reset before loading, so the remap at the end of
    /// BuildAvailableEmailTargets finds nothing to keep and every opening starts with no recipient
    /// ticked. The panel opens only after loading finishes, and only if it has been rendered and
    /// captured.
    /// </summary>
    public async Task Show(string testSuiteId)
    {
    
        _showClientUsers = true;
        _showUsersOnlyAssignedToProject = true;
        _showClientContacts = false;
        _availablEmailTargetModels = new List<TestSuiteEmailTargetModel>();

        _model = new TestSuiteEmailModel
        {
            TestSuiteId = testSuiteId,
            Targets = new List<TestSuiteEmailTargetModel>()
        };

        await LoadData(testSuiteId);

        if (_offcanvas is not null) await _offcanvas.ShowAsync();
    }

    /// <summary>
    /// The client lookup comes first because both recipient sources are keyed by client id. If no
    /// client is found, the method stops with an empty candidate list and no subject or body, and
    /// Show still opens the panel. Contacts and users are fetched concurrently, which works because
    /// each load writes its own field.
    /// </summary>
    private async Task LoadData(string testSuiteId)
    {
        _loading = true;

        var testSuite = await TestSuiteService.GetById(testSuiteId);
        _projectId = testSuite.ProjectId;
        var client = await ClientService.GetClientById(testSuite.ClientId);

        if (client is null)
        {
            _loading = false;
            return;
        }

        var project = await ProjectService.GetProjectById(testSuite.ProjectId);
        
        await Task.WhenAll(
            LoadClientContacts(client.Id),
            LoadClientUsers(client.Id)
            );
        
        await BuildAvailableEmailTargets();
        
        // The body is HTML for the rich text editor. The end date is converted from UTC to local
        // time and printed with the short date format "d". When EndDateUtc is null, the line ends
        // right after "Testing closes: ".
        _model.Body = 
            $"<p>You have been invited to a new test, please see the details below:</p>"+
            $"<p>Project Name: {project.Name}</p>" +
            $"<p>Test Name: {testSuite.Name}</p>"+
            $"<p>Testing closes: {testSuite.EndDateUtc?.ToLocalTime():d}</p>";

        _model.Subject = $"New Test - {testSuite.Name}";
        _loading = false;
    }

    /// <summary>
    /// Turning client users off also turns off the project-only filter, and turning them back on
    /// does not restore it, so the second switch then shows off.
    /// </summary>
    private async Task ShowClientUsersChanged(bool value)
    {
        _showClientUsers = value;
        if (!value)
        {
            _showUsersOnlyAssignedToProject = false;
        }
        await BuildAvailableEmailTargets();
    }
    
    private async Task ShowUsersOnlyAssignedToProjectChanged(bool value)
    {
        _showUsersOnlyAssignedToProject = value;
        await BuildAvailableEmailTargets();
    }
    
    private async Task ShowClientContactsChanged(bool value)
    {
        _showClientContacts = value;
        await BuildAvailableEmailTargets();
    }

    /// <summary>
    /// Called after loading and after every switch change; it reads the three flags, the two loaded
    /// lists and _projectId.
    /// </summary>
    private async Task BuildAvailableEmailTargets()
    {
        // Replaced wholesale below; the new list is a fresh instance, so the checkbox list gets
        // new item objects and previously ticked targets in _model.Targets are remapped onto the
        // new instances by email, dropping any no longer listed.
        _availablEmailTargetModels.Clear();

        // Contacts are added before users, which matters for the de-duplication below.
        var targets = new List<TestSuiteEmailTargetModel>();
        if (_showClientContacts)
        {
            if (_clientContacts is not null && _clientContacts.Count > 0)
            {
                foreach (var contact in _clientContacts)
                {
                    targets.Add(new TestSuiteEmailTargetModel
                    {
                        Email = contact.Email,
                        FirstName = contact.FirstName,
                        LastName = contact.LastName
                    });
                }
            }
        }

        if (_showClientUsers)
        {
            if (_clientUsers is not null && _clientUsers.Count > 0)
            {
                if (_showUsersOnlyAssignedToProject)
                {
                    // A user is kept when AllProjectsAllowed is true or AllowedProjectIds contains
                    // the suite's project id. For example, with project "p1", a user allowed only
                    // "p2" is skipped unless AllProjectsAllowed is set.
                    foreach (var user in _clientUsers.Where(u => u.AllProjectsAllowed || u.AllowedProjectIds.Contains(_projectId)))
                    {
                        targets.Add(new TestSuiteEmailTargetModel
                        {
                            Email = user.Email,
                            FirstName = user.FirstName,
                            LastName = user.LastName
                        });
                    }
                }
                else
                {
                    foreach (var user in _clientUsers)
                    {
                        targets.Add(new TestSuiteEmailTargetModel
                        {
                            Email = user.Email,
                            FirstName = user.FirstName,
                            LastName = user.LastName
                        });
                    }
                }
            }
        }

        _availablEmailTargetModels = targets
            .DistinctBy(x => x.Email)
            .ToList();
        // The projection draws from the new candidate list, so a kept selection uses the new
        // instance. With candidates {a, b} and previously ticked {b, c}, Targets becomes {b}.
        _model.Targets = _availablEmailTargetModels.Where(t => _model.Targets.Any(s => s.Email == t.Email)).ToList();
    }
    
    private async Task LoadClientContacts(string clientId)
    {
        _clientContacts = await ClientService.GetClientContactViewModels(clientId);
    }
    
    private async Task LoadClientUsers(string clientId)
    {
        _clientUsers = await UserService.GetClientUsers(clientId);
    }

    /// <summary>
    /// Runs through the form's OnValidSubmit, so the data annotation validation of the model must
    /// pass first. Only an exact 200 status counts as success; any other status leaves the panel
    /// open with the current selection so the user can retry.
    /// </summary>
    public async Task Submit()
    {
        _saving = true;
        var result = await TestSuiteService.EmailTestSuite(_model);

        if (result.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await _offcanvas?.HideAsync();
            await Closed.InvokeAsync();
            MessengerService.AddInformation("Test notification email sent successfully");
            _saving = false;
        }
        else
        {
            MessengerService.AddError("Failed to send email");
            _saving = false;
        }
    }

    /// <summary>
    /// The component tree is built manually. Sequence numbers restart at 0 inside each
    /// RenderFragment because each fragment gets its own builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderAuthorizeView);
        builder.CloseComponent();
    }

    /// <summary>
    /// When the policy fails, nothing is rendered. The panel is then never captured, and Show loads
    /// data but does not open anything.
    /// </summary>
    private void RenderAuthorizeView(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", "Company User");
        builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authState => RenderOffcanvas));
        builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(authState => emptyBuilder => { }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The style rule applies the Figtree font to Telerik editor content under the
    /// EmailSprintReviewOffcanvas class. The panel has a static backdrop and no close button, so it
    /// closes only through Cancel or a successful send.
    /// </summary>
    private void RenderOffcanvas(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0,
            "<style>\r\n" +
            "    .EmailSprintReviewOffcanvas div.k-editor-content div.k-content {\r\n" +
            "        font-family: 'Figtree', sans-serif !important;\r\n" +
            "    }\r\n" +
            "</style>");

        builder.OpenComponent<HxOffcanvas>(1);
        builder.AddComponentParameter(2, "Size", (OffcanvasSize?)OffcanvasSize.Large);
        builder.AddComponentParameter(3, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddComponentParameter(4, "ShowCloseButton", (bool?)false);
        builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(0, "<span>Notify Clients</span>")));
        builder.AddAttribute(6, "BodyTemplate", (RenderFragment)RenderOffcanvasBody);
        builder.AddAttribute(7, "FooterTemplate", (RenderFragment)RenderOffcanvasFooter);
        builder.AddComponentReferenceCapture(8, component => _offcanvas = (HxOffcanvas)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// The loader overlay sits beside the form, not around it. The form's id is what lets the
    /// footer's submit button, which is outside the form element, submit it.
    /// </summary>
    private void RenderOffcanvasBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLoaderContainer>(0);
        builder.AddComponentParameter(1, "Visible", _loading);
        builder.AddComponentParameter(2, "Text", "Loading...");
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(3);
        builder.AddComponentParameter(4, "Model", _model);
        builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
        builder.AddComponentParameter(6, "id", "email-edit-form");
        builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(editContext => RenderEmailForm));
        builder.CloseComponent();
    }

    /// <summary>
    /// The validator applies the data annotations declared on TestSuiteEmailModel when the form is
    /// submitted.
    /// </summary>
    private void RenderEmailForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<HxCard>(1);
        builder.AddAttribute(2, "BodyTemplate", (RenderFragment)RenderEmailFields);
        builder.CloseComponent();
    }

    private void RenderEmailFields(RenderTreeBuilder builder)
    {
        // Subject
        builder.OpenElement(0, "div");
        // Value, ValueChanged and ValueExpression together make a two-way binding to
        // _model.Subject. The expression tells the form which field the validation messages belong
        // to.
        builder.AddAttribute(1, "class", "row mb-2");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-12");
        builder.OpenComponent<HxInputText>(4);
        builder.AddComponentParameter(5, "Label", "Subject");
        builder.AddComponentParameter(6, "LabelCssClass", "small text-muted");
        builder.AddComponentParameter(7, "Value", _model.Subject);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.Subject = value; }));
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => _model.Subject));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Body
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row mb-2");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-md-12");
        builder.AddMarkupContent(14, "<label class=\"small text-muted\">Body</label>");
        // Paste settings convert Word lists and strip Word classes, styles, HTML comments and all
        // attributes from pasted content before it reaches _model.Body.
        builder.OpenComponent<TelerikEditor>(15);
        builder.AddComponentParameter(16, "EditMode", EditorEditMode.Div);
        builder.AddComponentParameter(17, "Height", "400px");
        builder.AddComponentParameter(18, "Value", _model.Body);
        builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model.Body = value; }));
        builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => _model.Body));
        builder.AddAttribute(21, "EditorSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<EditorPasteSettings>(0);
            settings.AddComponentParameter(1, "ConvertMsLists", true);
            settings.AddComponentParameter(2, "RemoveMsClasses", true);
            settings.AddComponentParameter(3, "RemoveMsStyles", true);
            settings.AddComponentParameter(4, "RemoveHtmlComments", true);
            settings.AddComponentParameter(5, "RemoveAllAttributes", true);
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Recipient filters
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "row mb-2");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "col-auto");
        // Each switch routes its change through a handler that sets the flag and rebuilds the
        // candidate list, instead of binding the field directly.
        builder.OpenComponent<HxSwitch>(26);
        builder.AddComponentParameter(27, "Value", _showClientUsers);
        builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<bool>>)(() => _showClientUsers));
        builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, ShowClientUsersChanged));
        builder.AddComponentParameter(30, "Text", "Client Users");
        builder.AddComponentParameter(31, "TextCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "col-auto");
        builder.OpenComponent<HxSwitch>(34);
        builder.AddComponentParameter(35, "Value", _showUsersOnlyAssignedToProject);
        builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<bool>>)(() => _showUsersOnlyAssignedToProject));
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<bool>(this, ShowUsersOnlyAssignedToProjectChanged));
        builder.AddComponentParameter(38, "Text", "Only assigned to project");
        builder.AddComponentParameter(39, "TextCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "col-auto");
        builder.OpenComponent<HxSwitch>(42);
        builder.AddComponentParameter(43, "Value", _showClientContacts);
        builder.AddComponentParameter(44, "ValueExpression", (Expression<Func<bool>>)(() => _showClientContacts));
        builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<bool>(this, ShowClientContactsChanged));
        builder.AddComponentParameter(46, "Text", "Client Contacts");
        builder.AddComponentParameter(47, "TextCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Recipients
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "row mb-2");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "col-md-12");
        // The checkbox list is rendered only when there is at least one candidate, so an empty
        // list shows no Recipients label at all.
        if (_availablEmailTargetModels is not null && _availablEmailTargetModels.Count > 0)
        {
            builder.OpenComponent<HxCheckboxList<TestSuiteEmailTargetModel, TestSuiteEmailTargetModel>>(52);
            builder.AddComponentParameter(53, "Label", "Recipients");
            builder.AddComponentParameter(54, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(55, "Data", (IEnumerable<TestSuiteEmailTargetModel>)_availablEmailTargetModels);
            builder.AddComponentParameter(56, "ItemTextSelector", (Func<TestSuiteEmailTargetModel, string>)(target => $"{target.FirstName} {target.LastName} ({target.Email})"));
            // The value selector returns the item itself, so the bound Targets list holds the same
            // objects that are passed in Data.
            builder.AddComponentParameter(57, "ItemValueSelector", (Func<TestSuiteEmailTargetModel, TestSuiteEmailTargetModel>)(target => target));
            builder.AddComponentParameter(58, "Value", _model.Targets);
            builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<List<TestSuiteEmailTargetModel>>(this, value => { _model.Targets = value; }));
            builder.AddComponentParameter(60, "ValueExpression", (Expression<Func<List<TestSuiteEmailTargetModel>>>)(() => _model.Targets));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The send button changes with the current selection. With no recipients ticked, a permanently
    /// disabled "Send" button is shown inside a tooltip, and it has no FormId.
    /// </summary>
    private void RenderOffcanvasFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "float: right;");

        builder.OpenComponent<HxButton>(4);
        builder.AddComponentParameter(5, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(6, "Text", "Cancel");
        // Cancel only hides the panel; the model and selection stay as they are until the next
        // Show replaces them.
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
        builder.AddComponentParameter(8, "style", "margin-right: 8px;");
        builder.CloseComponent();

        if (_model.Targets.Any())
        {
            builder.OpenComponent<HxSubmit>(9);
            builder.AddComponentParameter(10, "FormId", "email-edit-form");
            builder.AddComponentParameter(11, "Color", (ThemeColor?)ThemeColor.Primary);
            // Besides needing at least one recipient, the button is disabled while _saving is
            // true, so a second send cannot start during a request.
            builder.AddComponentParameter(12, "Enabled", (bool?)!_saving);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "Send & Mark as Client Visible")));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxTooltip>(14);
            builder.AddComponentParameter(15, "Text", "Please select at least one recipient");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<HxSubmit>(0);
                tooltip.AddComponentParameter(1, "Color", (ThemeColor?)ThemeColor.Primary);
                tooltip.AddComponentParameter(2, "Enabled", (bool?)false);
                tooltip.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Send")));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Each read returns a new render mode instance, configured with prerender set to false.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
