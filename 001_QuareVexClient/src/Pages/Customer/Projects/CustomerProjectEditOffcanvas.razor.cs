/*
 * Shows a large side panel where a customer adds a new project or edits an existing one. A parent
 * calls AddEditAsync, which loads or creates the edit model through LoadDataAsync and then opens
 * the panel. The render tree is built by hand: a layout, an authorization check on the "Customer
 * User" policy, and then the offcanvas with header, body and footer fragments built by separate
 * methods. The footer's Save button submits the body's form by its id, and OnValidSubmit creates
 * or updates the project depending on IsNew. On success it closes the panel and tells the parent
 * through OffcanvasClosed.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Models.Customers.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Customer.Projects;

/// <summary>
/// The nested attribute passes false to InteractiveWebAssemblyRenderMode, so the component runs
/// interactively in WebAssembly with prerendering turned off.
/// </summary>
[CustomerProjectEditOffcanvas.WebAssemblyNoPrerenderAttribute]
public class CustomerProjectEditOffcanvas : ComponentBase
{
    [Inject] private CustomerProjectService CustomerProjectService { get; set; } = default!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = default!;
    [Inject] StateContainer StateContainer { get; set; } = default!;
    [Inject] private IAuthorizationService AuthService { get; set; } = default!;

    /// <summary>
    /// Raised only after a successful save, once the panel is hidden. The footer's Cancel/Close
    /// button hides the panel without raising it.
    /// </summary>
    [Parameter] public EventCallback OffcanvasClosed { get; set; }

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree, so it exists only after the authorized
    /// content has rendered once. AddEditAsync and the footer button depend on that render.
    /// </summary>
    HxOffcanvas _offcanvas = default!;

    /// <summary>
    /// Null until LoadDataAsync runs. While it is null, BuildBody renders nothing.
    /// </summary>
    CustomerProjectEditModel? _projectModel;


    /// <summary>
    /// Each entry is rendered as its own div in the details tab's feedback block. AddEditAsync
    /// clears the list each time the panel opens.
    /// </summary>
    private List<string> _additionalErrors = new();


    string Title => IsNew ? "Add Project" : "Edit Project";


    /// <summary>
    /// Set by LoadDataAsync. It picks create or update on save and also sets the title, the footer
    /// button text and the success message.
    /// </summary>
    bool IsNew;
    bool _saving = false;

    protected override async Task OnInitializedAsync()
    {
    }

    /// <summary>
    /// EditForm calls this only after DataAnnotationsValidator finds no errors. On success the
    /// panel is hidden before OffcanvasClosed and the message run. On failure the panel stays open
    /// with the model unchanged, so the user can press Save again.
    /// </summary>
    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;

        HttpResponseMessage httpResponse;

        if (IsNew)
        {
            httpResponse = await CustomerProjectService.CreateProject(_projectModel!);
        }
        else
        {
            httpResponse = await CustomerProjectService.UpdateProject(_projectModel!);
           
        }

        // Only the status code decides the outcome; the response body is not read.
        if (httpResponse.IsSuccessStatusCode)
        {
            await _offcanvas.HideAsync();
            await OffcanvasClosed.InvokeAsync();

         

            MessengerService.AddInformation(IsNew ? "Project created successfully." : "Project updated successfully.");
        }
        else
        {
            MessengerService.AddError("An error has occurred. Please try again.");
        }

        _saving = false;
    }

    /// <summary>
    /// Entry point for a parent holding a reference to this component. With no id it opens an empty
    /// form; with an id it loads that project first. The panel is shown only after loading
    /// finishes.
    /// </summary>
    public async Task AddEditAsync(string? projectId = null, string? parentCommentId = null)
    {
        _additionalErrors.Clear();
        await LoadDataAsync(projectId, parentCommentId);
        await _offcanvas.ShowAsync();
    }


    /// <summary>
    /// For example, a projectId of "42" sets IsNew to false and asks the service for that model. If
    /// the service returns null, an empty model is used, but IsNew stays false, so saving goes to
    /// UpdateProject.
    /// </summary>
    protected async Task LoadDataAsync(string? projectId = null, string? parentCommentId = null)
    {
        IsNew = projectId == null;

        _projectModel = projectId != null
            ? await CustomerProjectService.GetProjectEditModelById(projectId) ?? new CustomerProjectEditModel()
            : new CustomerProjectEditModel();

        // Re-renders so the body builds the form for the new model before AddEditAsync shows the
        // panel.
        StateHasChanged();
    }

    /// <summary>
    /// Sequence numbers are fixed constants for each call site, including those in the helper
    /// methods, and Blazor's diffing relies on that. New calls need new literal numbers, not reused
    /// or computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            // Users who do not meet this policy get no offcanvas at all, so _offcanvas is never
            // assigned for them.
            layoutBuilder.AddComponentParameter(3, "Policy", "Customer User");
            layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<HxOffcanvas>(5);
                authorizedBuilder.AddComponentParameter(6, "Size", (OffcanvasSize?)OffcanvasSize.Large);
                // With a static backdrop and no close button, the panel closes only through the
                // footer button or after a successful save.
                authorizedBuilder.AddComponentParameter(7, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
                authorizedBuilder.AddComponentParameter(8, "ShowCloseButton", (bool?)false);
                authorizedBuilder.AddAttribute(9, "HeaderTemplate", (RenderFragment)BuildHeader);
                authorizedBuilder.AddAttribute(15, "BodyTemplate", (RenderFragment)BuildBody);
                authorizedBuilder.AddAttribute(66, "FooterTemplate", (RenderFragment)BuildFooter);
                authorizedBuilder.AddComponentReferenceCapture(82, value => _offcanvas = (HxOffcanvas)value);
                authorizedBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "display:block;");
        builder.OpenElement(12, "h5");
        builder.AddAttribute(13, "class", "mb-0");
        builder.AddContent(14, Title);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The form is built only once a model exists, so the header and footer can render while the
    /// body stays empty.
    /// </summary>
    private void BuildBody(RenderTreeBuilder builder)
    {
        if (_projectModel == null)
        {
            return;
        }

        builder.OpenComponent<EditForm>(16);
        // The id "editForm" links this form to the footer's HxSubmit, which renders outside the
        // form element.
        builder.AddComponentParameter(17, "Id", "editForm");
        builder.AddComponentParameter(18, "Model", _projectModel);
        builder.AddComponentParameter(19, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        builder.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(21);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(22, "\r\n                            ");
            formBuilder.OpenComponent<HxTabPanel>(23);
            formBuilder.AddComponentParameter(24, "NavVariant", NavVariant.Underline);
            formBuilder.AddComponentParameter(25, "InitialActiveTabId", "details");
            // Only the active tab's content is rendered, and "details" is the one tab.
            formBuilder.AddComponentParameter(26, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            formBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(tabsBuilder =>
            {
                tabsBuilder.OpenComponent<HxTab>(28);
                tabsBuilder.AddComponentParameter(29, "Title", "Details");
                tabsBuilder.AddComponentParameter(30, "Id", "details");
                tabsBuilder.AddAttribute(31, "Content", (RenderFragment)BuildDetailsTab);
                tabsBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(32, "div");
        // Bootstrap shows .invalid-feedback only when an .is-invalid sibling comes before it. This
        // empty div makes the additional-errors block visible whenever it has entries.
        builder.AddMarkupContent(33, "<div class=\"is-invalid\"></div>\r\n                                            ");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "invalid-feedback");
        foreach (var error in _additionalErrors)
        {
            builder.OpenElement(36, "div");
            builder.AddContent(37, error);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n                                        ");

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "row gy-2");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "col-md-12");
        builder.OpenComponent<HxInputText>(43);
        builder.AddComponentParameter(44, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(45, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
        builder.AddComponentParameter(46, "Label", "Name");
        builder.AddComponentParameter(47, "Value", _projectModel!.Name);
        builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _projectModel!.Name = value));
        // The expression names the model field, so the input can show validation messages for Name
        // from the form's EditContext.
        builder.AddComponentParameter(49, "ValueExpression", (Expression<Func<string>>)(() => _projectModel!.Name));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\r\n                                            ");

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "col-md-12");
        builder.AddMarkupContent(53, "<label class=\"text-muted small mb-1\">Description</label>\r\n                                                ");
        builder.OpenComponent<TelerikEditor>(54);
        builder.AddComponentParameter(55, "EditMode", EditorEditMode.Div);
        builder.AddComponentParameter(56, "Value", _projectModel!.CustomerDescription);
        builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _projectModel!.CustomerDescription = value));
        builder.AddComponentParameter(58, "ValueExpression", (Expression<Func<string>>)(() => _projectModel!.CustomerDescription));
        // Content pasted into the editor has its Office lists converted and its Office classes,
        // styles, HTML comments and all attributes removed.
        builder.AddAttribute(59, "EditorSettings", (RenderFragment)(settingsBuilder =>
        {
            settingsBuilder.OpenComponent<EditorPasteSettings>(60);
            settingsBuilder.AddComponentParameter(61, "ConvertMsLists", true);
            settingsBuilder.AddComponentParameter(62, "RemoveMsClasses", true);
            settingsBuilder.AddComponentParameter(63, "RemoveMsStyles", true);
            settingsBuilder.AddComponentParameter(64, "RemoveHtmlComments", true);
            settingsBuilder.AddComponentParameter(65, "RemoveAllAttributes", true);
            settingsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "w-100");
        builder.AddMarkupContent(69, "<div style=\"float: left;\"></div>\r\n                        ");
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "style", "float: right;");

        builder.OpenComponent<HxButton>(72);
        builder.AddComponentParameter(73, "Color", (ThemeColor?)ThemeColor.Secondary);
        // The button only hides the panel. Unsaved edits stay in the model until the next
        // AddEditAsync replaces it.
        builder.AddComponentParameter(74, "Text", IsNew ? "Cancel" : "Close");
        builder.AddComponentParameter(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await _offcanvas.HideAsync()));
        builder.CloseComponent();
        builder.AddMarkupContent(76, "\r\n                            ");

        builder.OpenComponent<HxSubmit>(77);
        // Submits the body's form by id from outside it, which runs validation and then
        // OnValidSubmit.
        builder.AddComponentParameter(78, "FormId", "editForm");
        builder.AddComponentParameter(79, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(80, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(81, "Save")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
