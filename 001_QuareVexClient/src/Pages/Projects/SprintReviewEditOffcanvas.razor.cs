/*
 * Renders a large offcanvas panel holding a form to create or edit a sprint review, running
 * interactively in WebAssembly with prerendering off. Users who pass the "Company User" policy see
 * the panel, and others are redirected to "/". Status options load once when the component
 * initializes. A parent calls AddEditAsync with a project id and an optional review id; it loads
 * or creates the model, fetches that project's sprint options, then shows the panel, which it can
 * only do after the authorized branch has rendered and captured the panel reference. The footer's
 * Save button submits the form by its id, and a valid submit posts the model, then either raises
 * SprintReviewCreated and hides the panel or shows an error message.
 */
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
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.SprintReviews;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// Uses the nested attribute below to set the render mode for this component.
/// </summary>
[SprintReviewEditOffcanvas.NoPrerenderWebAssemblyRenderModeAttribute]
public class SprintReviewEditOffcanvas : ComponentBase
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private SprintReviewService SprintReviewService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    /// <summary>
    /// Set by the reference capture in RenderOffcanvas, so it stays null until the authorized
    /// content has rendered; ShowAsync and HideAsync calls depend on that.
    /// </summary>
    HxOffcanvas _editOffcanvas;

    #region Parameters

    /// <summary>
    /// Raised after any save that returns HTTP 200, in create and edit mode alike, with the
    /// response body text as its argument.
    /// </summary>
    [Parameter]
    public EventCallback<string> SprintReviewCreated { get; set; }

    #endregion

    #region Protected members

    /// <summary>
    /// Header text: "Add Sprint Review" in create mode, otherwise the loaded model's SprintName.
    /// </summary>
    string Title = null;
    bool IsNew = false;
    private bool _saving = false;
    private SprintReviewAddEditModel _sprintReviewModel;
    IEnumerable<DropdownItem> _statuses;
    IEnumerable<DropdownItem> _sprints;
    /// <summary>
    /// Each entry appears in the invalid-feedback block at the top of the Details tab; the list is
    /// emptied every time the panel is opened.
    /// </summary>
    private List<string> _additionalErrors = new List<string>();

    #endregion

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Statuses load once per component instance, while sprints reload on every open because
        // they depend on the project.
        await LoadSelectors();
    }

    private async Task LoadSelectors()
    {
        _statuses = await SprintReviewService.GetStatusSelectors();
    }

    /// <summary>
    /// The order matters: old errors are cleared and the data is loaded before the panel is shown,
    /// so it never opens with stale content. For example, AddEditAsync("p1") gives IsNew true and
    /// the title "Add Sprint Review".
    /// </summary>
    public async Task AddEditAsync(string projectId, string sprintReviewId = null)
    {
        _additionalErrors.Clear();
        await LoadDataAsync(projectId, sprintReviewId);
        await _editOffcanvas.ShowAsync();
    }

    protected async Task LoadDataAsync(string projectId, string sprintReviewId = null)
    {
        // Only null selects create mode; an empty string counts as an existing id.
        IsNew = sprintReviewId == null;
        _sprintReviewModel = sprintReviewId != null ? await SprintReviewService.GetSprintReviewAddEditModelBySprintId(sprintReviewId) : new SprintReviewAddEditModel() { ProjectId = projectId };
        // If the service returns null for an id, the panel falls back to a blank model for the
        // project, but IsNew stays false. The title then comes from that blank model and the save
        // message says "updated".
        if (_sprintReviewModel == null)
        {
            _sprintReviewModel = new SprintReviewAddEditModel();
            _sprintReviewModel.ProjectId = projectId;
        }
        Title = IsNew ? "Add Sprint Review" : _sprintReviewModel.SprintName;
        _sprints = await SprintService.GetAvailableSprintReviewSprintsSelectors(projectId);
        // Triggers a re-render so RenderBody, which draws nothing while the model or sprints are
        // null, now draws the form.
        StateHasChanged();
    }

    private async Task OnValidSubmit(EditContext editContext)
    {
        // If CreateSprintReview throws, the reset at the end of the method is not reached and this
        // flag stays true.
        _saving = true;

        if (_sprintReviewModel != null)
        {
            var result = await SprintReviewService.CreateSprintReview(_sprintReviewModel);
            // Only an exact 200 counts as success, so a 201 or 204 response takes the error
            // branch.
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The raw response body is read as a string and handed to the parent as the review
                // id.
                var newSprintReviewId = await result.Content.ReadAsStringAsync();
                await this.SprintReviewCreated.InvokeAsync(newSprintReviewId);
                await _editOffcanvas.HideAsync();
                this.MessengerService.AddInformation(IsNew ? "Sprint Review created successfully." : "Sprint Review updated successfully.");
            }
            else
                this.MessengerService.AddError("An error has occurred. Please try again.");
        }
        _saving = false;
    }

    #region Rendering

    /// <summary>
    /// Wraps everything in TelerikLayout with a font style block and an AuthorizeView. Sequence
    /// numbers must stay fixed for each source position so the renderer can match frames between
    /// renders. That is why 5 jumps to 95: the inner fragments use the numbers in between.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.AddMarkupContent(2, "<style>\r\n        .SprintReviewEditOffcanvas div.k-editor-content div.k-content {\r\n            font-family: 'Figtree', sans-serif !important;\r\n        }\r\n\r\n    </style>\r\n    ");
            layoutBuilder.OpenComponent<AuthorizeView>(3);
            layoutBuilder.AddComponentParameter(4, "Policy", "Company User");
            // The authentication state is ignored; authorized users simply get the offcanvas.
            layoutBuilder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderOffcanvas));
            layoutBuilder.AddAttribute(95, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectTo>(96);
                redirectBuilder.AddComponentParameter(97, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderOffcanvas(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxOffcanvas>(6);
        // With a static backdrop, a click outside does not close the panel, and the close button
        // is hidden. The footer's Cancel button and a successful save close it.
        builder.AddComponentParameter(7, "Size", (OffcanvasSize?)OffcanvasSize.Large);
        builder.AddComponentParameter(8, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddComponentParameter(9, "ShowCloseButton", (bool?)false);
        builder.AddAttribute(10, "HeaderTemplate", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenElement(11, "h5");
            headerBuilder.AddAttribute(12, "class", "mb-0");
            headerBuilder.AddContent(13, Title);
            headerBuilder.CloseElement();
        }));
        // Body and footer are separate fragments whose sequence ranges (15–76 and 78–93) sit
        // inside the gap between 14 and 77.
        builder.AddAttribute(14, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(77, "FooterTemplate", (RenderFragment)RenderFooter);
        builder.AddComponentReferenceCapture(94, component => _editOffcanvas = (HxOffcanvas)component);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        // Draws nothing until LoadDataAsync has set both values; _statuses is not checked here.
        if (_sprintReviewModel == null || _sprints == null)
            return;

        builder.OpenComponent<EditForm>(15);
        // The submit button lives in the footer template, outside the form, and reaches the form
        // through this id, which must match HxSubmit's FormId.
        builder.AddComponentParameter(16, "id", "editForm");
        builder.AddComponentParameter(17, "Model", _sprintReviewModel);
        builder.AddComponentParameter(18, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        // The EditContext argument is ignored; the content binds straight to _sprintReviewModel.
        builder.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
        builder.CloseComponent();
    }

    private void RenderFormContent(RenderTreeBuilder builder)
    {
        // Adds data-annotation validation to the form's EditContext, so OnValidSubmit runs only
        // when the model's attributes validate.
        builder.OpenComponent<DataAnnotationsValidator>(20);
        builder.CloseComponent();
        builder.AddMarkupContent(21, "\r\n\r\n                            ");
        builder.OpenComponent<HxTabPanel>(22);
        builder.AddComponentParameter(23, "NavVariant", NavVariant.Underline);
        // Only the active tab is rendered; there is just the one Details tab.
        builder.AddComponentParameter(24, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
        builder.AddComponentParameter(25, "InitialActiveTabId", "details");
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(tabsBuilder =>
        {
            tabsBuilder.OpenComponent<HxTab>(27);
            tabsBuilder.AddComponentParameter(28, "Title", "Details");
            tabsBuilder.AddComponentParameter(29, "Id", "details");
            tabsBuilder.AddComponentParameter(30, "ContentCssClass", "sc-tab");
            tabsBuilder.AddAttribute(31, "Content", (RenderFragment)RenderDetailsTab);
            tabsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(32, "div");
        // Bootstrap shows an invalid-feedback element only when it follows an is-invalid sibling,
        // so this empty marker div makes the error block below visible.
        builder.AddMarkupContent(33, "<div class=\"is-invalid\"></div>\r\n                                            ");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "invalid-feedback");
        // Each message gets its own div; an empty list leaves the container empty.
        foreach (var error in _additionalErrors)
        {
            builder.OpenElement(36, "div");
            builder.AddContent(37, error);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n                                        ");
        builder.OpenComponent<HxCard>(39);
        builder.AddComponentParameter(40, "CssClass", "");
        builder.AddAttribute(41, "BodyTemplate", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenElement(42, "div");
            cardBuilder.AddAttribute(43, "class", "row gy-2");
            // RenderSelect uses sequence numbers from its start value up to start plus 15. The
            // sprint select therefore takes 44–59, and the status select starts at 61, after the
            // markup at 60; overlapping ranges would confuse the renderer's diffing.
            RenderSelect(cardBuilder, 44, _sprints, "Select a sprint...", "Sprint",
                _sprintReviewModel.SprintId, value => _sprintReviewModel.SprintId = value, () => _sprintReviewModel.SprintId);
            cardBuilder.AddMarkupContent(60, "\r\n                                                    ");
            RenderSelect(cardBuilder, 61, _statuses, "Select a status...", "Sprint Review Status",
                _sprintReviewModel.StatusId, value => _sprintReviewModel.StatusId = value, () => _sprintReviewModel.StatusId);
            cardBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a full-width HxSelect bound through a value, a setter callback and an expression. The
    /// expression lets validation messages attach to the bound model property.
    /// </summary>
    private void RenderSelect(RenderTreeBuilder builder, int sequence, IEnumerable<DropdownItem> data, string nullText, string label,
        string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "col-12");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(sequence + 2);
        builder.AddComponentParameter(sequence + 3, "Data", data);
        // Turning AutoSort off keeps the options in the order the service returned them.
        builder.AddComponentParameter(sequence + 4, "AutoSort", false);
        builder.AddComponentParameter(sequence + 5, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
        builder.AddComponentParameter(sequence + 6, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(sequence + 7, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        // Allows no selection, shown with nullText; "Loading..." is the text for when data is
        // null.
        builder.AddComponentParameter(sequence + 8, "Nullable", (bool?)true);
        builder.AddComponentParameter(sequence + 9, "NullText", nullText);
        builder.AddComponentParameter(sequence + 10, "NullDataText", "Loading...");
        builder.AddComponentParameter(sequence + 11, "Label", label);
        builder.AddComponentParameter(sequence + 12, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(sequence + 13, "Value", value);
        // The callback is created with this component as its receiver, so each change writes to
        // the model and then re-renders this component.
        builder.AddComponentParameter(sequence + 14, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(sequence + 15, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "w-100");
        builder.AddMarkupContent(80, "<div style=\"float: left;\"></div>\r\n                        ");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "style", "text-align: right;");
        builder.OpenComponent<HxButton>(83);
        // Cancel only hides the panel and leaves the model untouched; the next AddEditAsync call
        // reloads it.
        builder.AddComponentParameter(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await _editOffcanvas.HideAsync()));
        builder.AddComponentParameter(85, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddAttribute(86, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(87, "Cancel")));
        builder.CloseComponent();
        builder.AddMarkupContent(88, "\r\n                            ");
        builder.OpenComponent<HxSubmit>(89);
        builder.AddComponentParameter(90, "FormId", "editForm");
        builder.AddComponentParameter(91, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(92, "ChildContent", (RenderFragment)(submitBuilder => submitBuilder.AddContent(93, "Save")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion

    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The false argument turns prerendering off, so the component renders only once
        /// WebAssembly is running.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
