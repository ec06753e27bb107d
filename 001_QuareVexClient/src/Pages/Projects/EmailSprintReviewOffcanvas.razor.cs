/*
 * Shows a side panel, for company users, that emails one or more sprint review PDFs to recipients
 * the user picks. A caller passes the PDF requests to Show, which resets the switches and the
 * model and then runs LoadData. LoadData follows the first request's sprint review to its sprint,
 * project and client, loads that client's contacts and users in parallel, and fills in the subject
 * and body. Each of the three switches calls BuildAvailableEmailTargets, which rebuilds the
 * recipient choices from the cached lists. A valid form submit posts the model through
 * SprintReviewService, and the panel closes only on an OK response.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Models.ClientContacts;
using QuareVex.Shared.Models.SprintReviews;
using QuareVex.Shared.Models.Users;
using System.Linq.Expressions;
using System.Net;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// Applies the nested attribute at the end of the class, so the component runs with interactive
/// WebAssembly rendering and is not prerendered.
/// </summary>
[EmailSprintReviewOffcanvas.WebAssemblyRenderModeAttribute]
public class EmailSprintReviewOffcanvas : ComponentBase
{
    [Parameter]
    public string ProjectId { get; set; }

    [Parameter]
    public EventCallback Closed { get; set; }

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private ClientService ClientService { get; set; }

    [Inject]
    private SprintReviewService SprintReviewService { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private SprintService SprintService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Captured by the reference capture in BuildRenderTree, and only inside the Authorized branch,
    /// so it stays null while that branch has not rendered.
    /// </summary>
    private HxOffcanvas _offcanvas;
    /// <summary>
    /// Replaced on every Show, so the targets, subject and body from an earlier opening never carry
    /// over.
    /// </summary>
    public SprintReviewEmailModel _model { get; set; } = new SprintReviewEmailModel();
    private bool _loading = false;
    private bool _showClientContacts = false;
    private bool _saving = false;
    /// <summary>
    /// The recipients that the checkbox list offers. It is rebuilt from the two caches below, while
    /// _model.Targets holds the ones ticked from it.
    /// </summary>
    private List<SprintReviewEmailTargetModel> _availablEmailTargetModels = new List<SprintReviewEmailTargetModel>();

    /// <summary>
    /// Filled once per Show by LoadClientContacts and reused by every switch change.
    /// </summary>
    private List<ClientContactViewModel> _clientContacts = new List<ClientContactViewModel>();

    private List<UserViewModel> _clientUsers = new List<UserViewModel>();

    /// <summary>
    /// These defaults are set again in Show, so every opening starts with client users shown,
    /// limited to the project, and contacts hidden.
    /// </summary>
    private bool _showClientUsers = true;
    private bool _showUsersOnlyAssignedToProject = true;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    public async Task Show(List<SprintReviewPdfRequestModel> pdfRequestModels)
    {
        // The switches are reset before LoadData because BuildAvailableEmailTargets reads them
        // when it builds the first list.
        _showClientUsers = true;
        _showUsersOnlyAssignedToProject = true;
        _showClientContacts = false;
        _availablEmailTargetModels = new List<SprintReviewEmailTargetModel>();
        _model = new SprintReviewEmailModel
        {
            PdfRequestModels = pdfRequestModels,
            Targets = new List<SprintReviewEmailTargetModel>()
        };
        await LoadData();

        // Data is awaited before the panel opens. The null check skips showing when the panel
        // reference has not been captured.
        await (_offcanvas?.ShowAsync() ?? Task.CompletedTask);
    }

    private async Task LoadData()
    {
        _loading = true;

        // Every early return below leaves the panel without recipients, subject or body.
        if(_model.PdfRequestModels == null)
            return;

        // Only the first PDF request is used to find the sprint, project and client, even when
        // several requests are passed. An empty list sends a null id to the service.
        var sprintReview = await SprintReviewService.GetSprintReviewDetailsModel(_model.PdfRequestModels.FirstOrDefault()?.SprintReviewId);
        if(sprintReview == null)
            return;

        var sprint = await SprintService.GetById(sprintReview.SprintId);
        if(sprint == null)
            return;

        var project = await ProjectService.GetProjectDetailsModel(sprintReview.ProjectId);
        if(project == null)
            return;

        var client = await ClientService.GetClientById(project.ClientId);
        if(client == null)
            return;

        // The two loads write to separate fields, so they can run at the same time, and both
        // finish before the recipient list is built from them.
        await Task.WhenAll(
            LoadClientContacts(client.Id),
            LoadClientUsers(client.Id)
        );

        await BuildAvailableEmailTargets();

        _model.Body = $"<p>Please find attached the Sprint Review for {sprint.Name} in {project.ProjectName}.</p>" +
                      "<p>Best regards,</p>" +
                      "<p>Larkspur Team</p>";
        // With sprint "S1" and project "Alpha", the subject becomes "Sprint Review S1 - Alpha".
        // Subject and body are overwritten on each load.
        _model.Subject = "Sprint Review " + sprint.Name + " - " + project.ProjectName;

        _loading = false;
    }

    /// <summary>
    /// Turning client users off also turns the project filter off. Turning client users back on
    /// leaves that filter off until it is switched on again.
    /// </summary>
    private async Task ShowClientUsersChanged(bool value)
    {
        _showClientUsers = value;
        if(!value)
            _showUsersOnlyAssignedToProject = false;

        await BuildAvailableEmailTargets();
    }

    /// <summary>
    /// While the client users switch is off, this filter changes nothing, because the users block
    /// in BuildAvailableEmailTargets is skipped.
    /// </summary>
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
    /// This rebuilds the recipient choices from the cached contacts and users according to the
    /// three switches. It does not refetch from the server. Recipients already ticked are kept
    /// on the new instances by Email while still listed, and dropped once a switch hides them.
    /// </summary>
    private async Task BuildAvailableEmailTargets()
    {
        // The old list is emptied in place before being replaced at the end, so anything still
        // holding the old instance sees no entries.
        _availablEmailTargetModels.Clear();
        var availableEmailTargetModels = new List<SprintReviewEmailTargetModel>();
        if(_showClientContacts)
        {
            if(_clientContacts != null && _clientContacts.Count > 0)
            {
                foreach (var c in _clientContacts)
                {
                    availableEmailTargetModels.Add(new SprintReviewEmailTargetModel
                    {
                        Email = c.Email,
                        FirstName = c.FirstName,
                        LastName = c.LastName
                    });
                }
            }
        }

        if(_showClientUsers)
        {
            if(_clientUsers != null && _clientUsers.Count > 0)
            {
                if(_showUsersOnlyAssignedToProject)
                {
                    // A user passes when allowed on all projects or when its allowed project ids
                    // contain the ProjectId parameter. The project id from the loaded sprint
                    // review is not used here.
                    foreach (var user in _clientUsers.Where(u => u.AllProjectsAllowed || u.AllowedProjectIds.Contains(ProjectId)))
                    {
                        availableEmailTargetModels.Add(new SprintReviewEmailTargetModel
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
                        availableEmailTargetModels.Add(new SprintReviewEmailTargetModel
                        {
                            Email = user.Email,
                            FirstName = user.FirstName,
                            LastName = user.LastName
                        });
                    }
                }
            }
        }

        // DistinctBy keeps the first entry for each Email. Contacts are added before users, so an
        // address that is both a contact and a user is shown with the contact's names.
        _availablEmailTargetModels = availableEmailTargetModels.DistinctBy(x => x.Email).ToList();
        // Example: with a@x and b@x ticked and a new list of a@x and c@x, Targets becomes just the
        // new a@x instance, in the order of the available list.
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
    /// Runs from the EditForm's OnValidSubmit, so the DataAnnotations validation on the model must
    /// pass first. While the request runs, _saving disables the footer submit button.
    /// </summary>
    public async Task Submit()
    {
        _saving = true;
        var response = await SprintReviewService.EmailSprintReview(_model);
        // Only status 200 counts as success. Any other status shows an error and leaves the panel
        // open with the model unchanged.
        if(response.StatusCode == HttpStatusCode.OK)
        {
            // On success the panel hides before Closed is invoked and the confirmation message is
            // added.
            await (_offcanvas?.HideAsync() ?? Task.CompletedTask);
            await Closed.InvokeAsync();
            MessengerService.AddInformation("Sprint review email sent successfully");
            _saving = false;

            return;
        }

        MessengerService.AddError("Failed to send sprint review email");
        _saving = false;
    }

    /// <summary>
    /// Sequence numbers in each builder lambda are fixed constants that the renderer uses to diff
    /// frames between renders, so they must stay unchanged when the structure is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            // Only the "Company User" policy sees the panel. Anyone else is sent to the root URL
            // instead.
            layoutBuilder.AddComponentParameter(3, "Policy", "Company User");
            layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder =>
            {
                // The style sets the font for the content area of the rich text editor.
                authorizedBuilder.AddMarkupContent(5,
                    "<style>\r\n" +
                    "    .EmailSprintReviewOffcanvas div.k-editor-content div.k-content {\r\n" +
                    "        font-family: 'Figtree', sans-serif !important;\r\n" +
                    "    }\r\n" +
                    "</style>");
                authorizedBuilder.OpenComponent<HxOffcanvas>(6);
                authorizedBuilder.AddComponentParameter(7, "Size", (OffcanvasSize?)OffcanvasSize.Large);
                // A static backdrop with no close button means clicks outside do not close the
                // panel. Only Cancel or a successful submit hides it.
                authorizedBuilder.AddComponentParameter(8, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
                authorizedBuilder.AddComponentParameter(9, "ShowCloseButton", (bool?)false);
                authorizedBuilder.AddAttribute(10, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(11, "<span>Email Sprint Review</span>");
                }));
                authorizedBuilder.AddAttribute(12, "BodyTemplate", (RenderFragment)BuildOffcanvasBody);
                authorizedBuilder.AddAttribute(13, "FooterTemplate", (RenderFragment)BuildOffcanvasFooter);
                authorizedBuilder.AddComponentReferenceCapture(14, value => _offcanvas = (HxOffcanvas)value);
                authorizedBuilder.CloseComponent();
            }));
            layoutBuilder.AddAttribute(15, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.OpenComponent<RedirectTo>(16);
                notAuthorizedBuilder.AddComponentParameter(17, "Url", "/");
                notAuthorizedBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildOffcanvasBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLoaderContainer>(0);
        // The loader overlay follows _loading, which LoadData sets while it fetches.
        builder.AddComponentParameter(1, "Visible", _loading);
        builder.AddComponentParameter(2, "Text", "Loading...");
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(3);
        builder.AddComponentParameter(4, "Model", _model);
        builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(Submit)));
        // The footer lies outside this form, so its submit button reaches the form through this
        // id.
        builder.AddComponentParameter(6, "id", "email-edit-form");
        builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(8);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<HxCard>(9);
            formBuilder.AddAttribute(10, "BodyTemplate", (RenderFragment)BuildCardBody);
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row mb-2");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-12");
        builder.OpenComponent<HxInputText>(4);
        builder.AddComponentParameter(5, "Label", "Subject");
        builder.AddComponentParameter(6, "LabelCssClass", "small text-muted");
        // The Value, ValueChanged and ValueExpression trio matches what a two-way bind generates.
        // ValueExpression tells the EditForm which model field to validate.
        builder.AddComponentParameter(7, "Value", _model.Subject);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Subject = value));
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => _model.Subject));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row mb-2");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-md-12");
        builder.AddMarkupContent(14, "<label class=\"small text-muted\">Body</label>");
        builder.OpenComponent<TelerikEditor>(15);
        builder.AddComponentParameter(16, "EditMode", EditorEditMode.Div);
        builder.AddComponentParameter(17, "Height", "400px");
        builder.AddComponentParameter(18, "Value", _model.Body);
        builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Body = value));
        builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => _model.Body));
        // Pasted content has its Word-specific lists converted, its Word classes, styles and HTML
        // comments stripped, and all attributes removed.
        builder.AddAttribute(21, "EditorSettings", (RenderFragment)(settingsBuilder =>
        {
            settingsBuilder.OpenComponent<EditorPasteSettings>(22);
            settingsBuilder.AddComponentParameter(23, "ConvertMsLists", true);
            settingsBuilder.AddComponentParameter(24, "RemoveMsClasses", true);
            settingsBuilder.AddComponentParameter(25, "RemoveMsStyles", true);
            settingsBuilder.AddComponentParameter(26, "RemoveHtmlComments", true);
            settingsBuilder.AddComponentParameter(27, "RemoveAllAttributes", true);
            settingsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "row mb-2");

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "col-auto");
        builder.OpenComponent<HxSwitch>(32);
        builder.AddComponentParameter(33, "Value", _showClientUsers);
        builder.AddComponentParameter(34, "ValueExpression", (Expression<Func<bool>>)(() => _showClientUsers));
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(ShowClientUsersChanged)));
        builder.AddComponentParameter(36, "Text", "Client Users");
        builder.AddComponentParameter(37, "TextCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "col-auto");
        builder.OpenComponent<HxSwitch>(40);
        builder.AddComponentParameter(41, "Value", _showUsersOnlyAssignedToProject);
        builder.AddComponentParameter(42, "ValueExpression", (Expression<Func<bool>>)(() => _showUsersOnlyAssignedToProject));
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(ShowUsersOnlyAssignedToProjectChanged)));
        builder.AddComponentParameter(44, "Text", "Only assigned to project");
        builder.AddComponentParameter(45, "TextCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "col-auto");
        builder.OpenComponent<HxSwitch>(48);
        builder.AddComponentParameter(49, "Value", _showClientContacts);
        builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<bool>>)(() => _showClientContacts));
        builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(ShowClientContactsChanged)));
        builder.AddComponentParameter(52, "Text", "Client Contacts");
        builder.AddComponentParameter(53, "TextCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "row mb-2");
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "col-md-12");
        // With no available targets, no checkbox list is rendered at all, and the rebuild has
        // already emptied Targets, so the footer shows the disabled Send.
        if (_availablEmailTargetModels != null && _availablEmailTargetModels.Count > 0)
        {
            builder.OpenComponent<HxCheckboxList<SprintReviewEmailTargetModel, SprintReviewEmailTargetModel>>(58);
            builder.AddComponentParameter(59, "Label", "Recipients");
            builder.AddComponentParameter(60, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(61, "Data", (IEnumerable<SprintReviewEmailTargetModel>)_availablEmailTargetModels);
            builder.AddComponentParameter(62, "ItemTextSelector", new Func<SprintReviewEmailTargetModel, string>(target => $"{target.FirstName} {target.LastName} ({target.Email})"));
            // Each item's value is the target object itself. Selection therefore depends on how
            // SprintReviewEmailTargetModel compares instances, so a rebuild moves the selections
            // held in _model.Targets onto the new instances.
            builder.AddComponentParameter(63, "ItemValueSelector", new Func<SprintReviewEmailTargetModel, SprintReviewEmailTargetModel>(target => target));
            builder.AddComponentParameter(64, "Value", _model.Targets);
            // Each tick or untick replaces Targets with the list from the checkbox component. That
            // triggers a rerender, so the footer switches between its two submit states.
            builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<List<SprintReviewEmailTargetModel>>(this, value => _model.Targets = value));
            builder.AddComponentParameter(66, "ValueExpression", (Expression<Func<List<SprintReviewEmailTargetModel>>>)(() => _model.Targets));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildOffcanvasFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "float: right;");

        builder.OpenComponent<HxButton>(4);
        builder.AddComponentParameter(5, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(6, "Text", "Cancel");
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => _offcanvas.HideAsync())));
        builder.AddComponentParameter(8, "style", "margin-right: 8px;");
        builder.CloseComponent();

        // The working submit button appears only while at least one recipient is ticked. Otherwise
        // a disabled button with a tooltip explains why.
        if (_model.Targets.Any())
        {
            builder.OpenComponent<HxSubmit>(9);
            builder.AddComponentParameter(10, "FormId", "email-edit-form");
            builder.AddComponentParameter(11, "Color", (ThemeColor?)ThemeColor.Primary);
            // Kept disabled while Submit is awaiting the server, which blocks a second send.
            builder.AddComponentParameter(12, "Enabled", (bool?)!_saving);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(submitBuilder =>
            {
                submitBuilder.AddMarkupContent(14, "Send & Mark as Delivered");
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxTooltip>(15);
            builder.AddComponentParameter(16, "Text", "Please select at least one recipient");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                // This button has no FormId and is always disabled, so it can never submit the
                // form.
                tooltipBuilder.OpenComponent<HxSubmit>(18);
                tooltipBuilder.AddComponentParameter(19, "Color", (ThemeColor?)ThemeColor.Primary);
                tooltipBuilder.AddComponentParameter(20, "Enabled", (bool?)false);
                tooltipBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(submitBuilder =>
                {
                    submitBuilder.AddContent(22, "Send");
                }));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The constructor argument false turns off prerendering, so the component renders only
        /// once it is running in the browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
