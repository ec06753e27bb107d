/*
 * Runs a side panel for creating or editing a sprint review feedback item, with the whole render
 * tree built by hand instead of from markup. A parent calls AddEditAsync, which clears old state,
 * opens the panel with a loader and then loads the edit model and three selector lists before
 * re-rendering. The form submits through Save, which calls create or update depending on IsNew. On
 * HTTP 200 it closes the panel, raises FeedbackItemAdded and shows a message; on any other status
 * it collects server error messages under the form. The whole output is wrapped in an
 * AuthorizeView for the "Company User" policy, and users who fail it are redirected to "/".
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.SprintReviews;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Pages.Projects
{
    /// <summary>
    /// The nested attribute below selects interactive WebAssembly rendering with prerendering
    /// turned off.
    /// </summary>
    [WebAssemblyRenderMode]
    public class SprintReviewFeedbackItemEditOffcanvas : ComponentBase
    {
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private SprintReviewService SprintReviewService { get; set; }
        [Inject] private UserService UserService { get; set; }
        [Inject] private SprintService SprintService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// The four lists below supply the choices for the "Related" selects; on a new item a
        /// select only appears when its list has items.
        /// </summary>
        [Parameter] public List<ProjectStoryEditModel> Stories { get; set; }
        [Parameter] public List<Ticket> Tickets { get; set; }
        [Parameter] public List<EmployeeTask> Tasks { get; set; }
		[Parameter] public List<SprintReviewFeedbackItem> FeedbackItems { get; set; }
        [Parameter] public string ProjectId { get; set; }
        /// <summary>
        /// Read on every render of the panel header, so it follows IsNew after each load.
        /// </summary>
        private string Title
        {
            get
            {
                if (IsNew)
                {
                    return "New Feedback Item";
                }
                return "Edit Feedback Item";
            }
        }

        /// <summary>
        /// Null means "loading": BuildBody shows a loader instead of the form and Save returns at
        /// once.
        /// </summary>
        private SprintReviewFeedbackItemEditModel _editModel = null;
        /// <summary>
        /// Filled by the component reference capture in BuildOffcanvas, so it is only set after the
        /// first render; AddEditAsync depends on that.
        /// </summary>
        private HxOffcanvas _offcanvas = default!;
        /// <summary>
        /// Null until LoadDataAsync finishes; while they are null, the selects get "Loading..." as
        /// their NullDataText.
        /// </summary>
        private IEnumerable<DropdownItem> _projectEpics;
        private IEnumerable<DropdownItem> _users;
        private IEnumerable<DropdownItem> _sprints;

        /// <summary>
        /// Built once in OnInitializedAsync and passed as the Tools of the description editor.
        /// </summary>
        public List<IEditorTool> _feedbackCustomTools { get; set; } = default!;

        /// <summary>
        /// Server-side error messages from the last failed save, shown as red lines under the form.
        /// </summary>
        private List<string> _additionalErrors = new List<string>();
        /// <summary>
        /// Set in LoadDataAsync from whether an id was passed; it chooses create or update in Save,
        /// and the header and success texts.
        /// </summary>
        private bool IsNew;

        /// <summary>
        /// Raised after a successful save with the response body read as ProjectEpic.
        /// </summary>
        [Parameter] public EventCallback<ProjectEpic> FeedbackItemAdded { get; set; }

        protected override async Task OnInitializedAsync()
        {
            BuildEditorMenu();
        }

        /// <summary>
        /// Entry point for the parent. It resets errors and the model before showing the panel, so
        /// the panel opens on the loader rather than on the previous item's data. Loading starts
        /// only after the panel is visible.
        /// </summary>
        public async Task AddEditAsync(string projectId, string sprintReviewId, string feedbackItemId = null)
        {
            // Errors are cleared here, when the panel is opened again, and before each failed save
            // refills the list.
            _additionalErrors.Clear();
            _editModel = null;
            await _offcanvas.ShowAsync();
            await LoadDataAsync(projectId, sprintReviewId, feedbackItemId);
        }

        protected async Task LoadDataAsync(string projectId, string sprintReviewId,
            string feedbackItemId = null)
        {
            // IsNew depends only on the id argument. If an id is given but the lookup returns
            // null, the fallback model below is used and IsNew stays false.
            IsNew = feedbackItemId == null;

            // The ?? binds inside the first branch: a null result from the service is replaced by
            // a fresh model that carries the project and sprint review ids.
            _editModel = feedbackItemId != null
                ? await SprintReviewService.GetSprintReviewFeedbackItemEditModel(feedbackItemId)
                ?? new SprintReviewFeedbackItemEditModel
                {
                    ProjectId = projectId,
                    SprintReviewId = sprintReviewId
                }
                : new SprintReviewFeedbackItemEditModel
                {
                    ProjectId = projectId,
                    SprintReviewId = sprintReviewId
                };

            // The three loads run at the same time and each writes only its own field.
            // StateHasChanged is needed because this runs from the parent's call rather than from
            // one of this component's events, so Blazor would not re-render on its own.
            await Task.WhenAll(LoadProjectEpics(projectId), LoadUsers(), LoadSprints());
            StateHasChanged();
        }

        private async Task LoadProjectEpics(string projectId)
        {
            _projectEpics = await ProjectService.GetProjectEpicSelectors(projectId, null);
        }

        private async Task LoadUsers()
        {
            _users = await UserService.GetObnoliaSelector();
        }

        private async Task LoadSprints()
        {
            // Only open sprints are offered for a new story.
            _sprints = await SprintService.GetOpenSprintSelectors();
        }

        /// <summary>
        /// Wired to OnValidSubmit, so it only runs after the DataAnnotations validation of
        /// _editModel passes.
        /// </summary>
        private async Task Save()
        {
            if (_editModel == null)
            {
                return;
            }

            // Both calls receive the same model; only IsNew decides which endpoint is used.
            var response = IsNew
                ? await SprintReviewService.CreateFeedbackItem(_editModel)
                : await SprintReviewService.UpdateFeedbackItem(_editModel);

            // Only status 200 counts as success. Any other code, including other 2xx codes such as
            // 201 or 204, goes to the error branch.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The body is read before the panel is hidden so that the parent receives it in
                // the callback.
                var epic = await response.Content.ReadFromJsonAsync<ProjectEpic>();
                await _offcanvas.HideAsync();
                await FeedbackItemAdded.InvokeAsync(epic);
                MessengerService.AddInformation(IsNew ? "Feedback item added successfully" : "Feedback item updated successfully");
            }
            else
            {
                // The error body is expected to be a map from a key to a list of messages. For
                // example, {"Title":["Required"],"TicketId":["Invalid"]} gives two lines,
                // "Required" and "Invalid"; the keys themselves are dropped.
                var errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                // Cleared again here so only the messages from this attempt are shown.
                _additionalErrors.Clear();
                // A body of JSON null leaves the list empty, so nothing is shown under the form.
                if (errors != null)
                {
                    foreach (var error in errors)
                    {
                        _additionalErrors.AddRange(error.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the "Create new story" switch. Turning it on copies the current feedback
        /// title into the story title, overwriting any earlier text. Turning it off leaves
        /// NewProjectStoryTitle as it was.
        /// </summary>
        private async Task CreateProjectStoryChanged(bool isChecked)
        {
            _editModel.CreateProjectStory = isChecked;

            if (_editModel.CreateProjectStory)
            {
                _editModel.NewProjectStoryTitle = _editModel.Title;
            }
        }

        /// <summary>
        /// Defines the three toolbar groups in display order. Inserting at 0, 1 and 2 into a list
        /// that starts empty gives the same result as appending them.
        /// </summary>
        private void BuildEditorMenu()
        {
            _feedbackCustomTools = new();

            // Bold, Italics, Underline //
            var addedTool0 = new EditorButtonGroup(
                new Bold(),
                new Italic(),
                new Underline()
            );
            _feedbackCustomTools.Insert(0, addedTool0);

            // OrderedList, UnorderedList //
            var addedTool1 = new EditorButtonGroup(
                new OrderedList(),
                new UnorderedList()
            );
            _feedbackCustomTools.Insert(1, addedTool1);

            // Hyperlink //
            var addedTool2 = new EditorButtonGroup(
                new CreateLink(),
                new Unlink()
            );
            _feedbackCustomTools.Insert(2, addedTool2);
        }

        /// <summary>
        /// TelerikLayout wraps an AuthorizeView. Authorized users get the offcanvas and others get
        /// a RedirectTo "/". Sequence numbers restart in each nested builder, because each
        /// RenderFragment has its own sequence space.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(0);
                layoutBuilder.AddAttribute(1, "Policy", "Company User");
                // The authentication state is ignored; the BuildOffcanvas method group is used as
                // the fragment.
                layoutBuilder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => BuildOffcanvas));
                layoutBuilder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
                {
                    redirectBuilder.OpenComponent<RedirectTo>(0);
                    redirectBuilder.AddAttribute(1, "Url", "/");
                    redirectBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildOffcanvas(RenderTreeBuilder builder)
        {
            // The style block sets the font of the Telerik editor's content area for elements
            // under the SprintReviewFeedbackItemEditOffcanvas class.
            builder.AddMarkupContent(0, "<style>\r\n    .SprintReviewFeedbackItemEditOffcanvas div.k-editor-content div.k-content {\r\n        font-family: 'Figtree', sans-serif !important;\r\n    }\r\n</style>\r\n");
            builder.OpenComponent<HxOffcanvas>(1);
            builder.AddAttribute(2, "Size", (OffcanvasSize?)OffcanvasSize.Large);
            // A static backdrop keeps the panel open when the user clicks outside it, so it closes
            // only through Cancel or a successful save.
            builder.AddAttribute(3, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
            builder.AddAttribute(4, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(0, "h5");
                headerBuilder.AddAttribute(1, "class", "mb-0");
                headerBuilder.AddContent(2, Title);
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(5, "BodyTemplate", (RenderFragment)BuildBody);
            builder.AddAttribute(6, "FooterTemplate", (RenderFragment)BuildFooter);
            // This capture is what gives _offcanvas a value; ShowAsync and HideAsync are called
            // through it.
            builder.AddComponentReferenceCapture(7, component => _offcanvas = (HxOffcanvas)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows a loader while _editModel is null. Otherwise it renders a card holding the
        /// EditForm, whose id "editForm" is the target of the Save button in the footer.
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            if (_editModel == null)
            {
                builder.OpenComponent<TelerikLoaderContainer>(0);
                builder.AddAttribute(1, "Visible", true);
                builder.AddAttribute(2, "Text", "Loading details...");
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<HxCard>(3);
            builder.AddAttribute(4, "CssClass", "");
            builder.AddAttribute(5, "BodyTemplate", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<EditForm>(0);
                cardBuilder.AddAttribute(1, "id", "editForm");
                cardBuilder.AddAttribute(2, "Model", _editModel);
                cardBuilder.AddAttribute(3, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
                cardBuilder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormFields));
                cardBuilder.CloseComponent();
                // Server errors are rendered below the form but inside the same card body, one div
                // per message.
                foreach (var error in _additionalErrors)
                {
                    cardBuilder.OpenElement(5, "div");
                    cardBuilder.AddAttribute(6, "class", "text-danger small");
                    cardBuilder.AddContent(7, error);
                    cardBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the form fields in a Bootstrap row. Each field's ValueChanged lambda writes
        /// straight into _editModel, and its ValueExpression ties that field to validation
        /// messages.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row gy-2");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-12");
            builder.OpenComponent<HxInputText>(5);
            builder.AddAttribute(6, "Label", "Title");
            builder.AddAttribute(7, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddAttribute(8, "LabelCssClass", "small text-muted");
            builder.AddAttribute(9, "Value", _editModel.Title);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => _editModel.Title = value)));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Title));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-12");
            builder.AddMarkupContent(14, "<label class=\"small text-muted\">Description</label>\r\n");
            builder.OpenComponent<TelerikEditor>(15);
            builder.AddAttribute(16, "Height", "160px");
            // Div edit mode renders the editor content in a div rather than an iframe, which lets
            // the style block above reach it.
            builder.AddAttribute(17, "EditMode", EditorEditMode.Div);
            builder.AddAttribute(18, "Tools", _feedbackCustomTools);
            builder.AddAttribute(19, "Value", _editModel.Description);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => _editModel.Description = value)));
            builder.AddAttribute(21, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Description));
            // When content is pasted, Word list markup is converted, and Word classes, styles,
            // HTML comments and all attributes are removed.
            builder.AddAttribute(22, "EditorSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<EditorPasteSettings>(0);
                settingsBuilder.AddAttribute(1, "ConvertMsLists", true);
                settingsBuilder.AddAttribute(2, "RemoveMsClasses", true);
                settingsBuilder.AddAttribute(3, "RemoveMsStyles", true);
                settingsBuilder.AddAttribute(4, "RemoveHtmlComments", true);
                settingsBuilder.AddAttribute(5, "RemoveAllAttributes", true);
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The same rule holds for all four related selects. On an existing item (Id set), the
            // select appears only if a link is already stored. On a new item (Id null), it appears
            // when the matching list has items. For example, editing an item whose TicketId is
            // null shows no ticket select even if Tickets is non-empty. The rule checks
            // _editModel.Id, not IsNew.
            if ((_editModel.ProjectStoryId != null && _editModel.Id != null) || (_editModel.Id == null && Stories?.Count > 0))
            {
                // Stories are matched on EpicStoryId rather than on an Id property.
                RenderSelect(builder, 23, Stories, p => p.Name, p => p.EpicStoryId,
                    "Select a story...", "Related Story", _editModel.ProjectStoryId,
                    value => _editModel.ProjectStoryId = value, () => _editModel.ProjectStoryId);
            }

            if ((_editModel.TicketId != null && _editModel.Id != null) || (_editModel.Id == null && Tickets?.Count > 0))
            {
                // Ticket text joins number and name, for example "42 - Login bug".
                RenderSelect(builder, 24, Tickets, p => $"{p.TicketNumber} - {p.Name}", p => p.Id,
                    "Select a ticket...", "Related Ticket", _editModel.TicketId,
                    value => _editModel.TicketId = value, () => _editModel.TicketId);
            }

            if ((_editModel.TaskId != null && _editModel.Id != null) || (_editModel.Id == null && Tasks?.Count > 0))
            {
                RenderSelect(builder, 25, Tasks, p => p.Name, p => p.Id,
                    "Select a task...", "Related Task", _editModel.TaskId,
                    value => _editModel.TaskId = value, () => _editModel.TaskId);
            }

            if ((_editModel.SprintFeedbackItemId != null && _editModel.Id != null) || (_editModel.Id == null && FeedbackItems?.Count > 0))
            {
                RenderSelect(builder, 26, FeedbackItems, p => p.Name, p => p.Id,
                    "Select a feedback item...", "Related Feedback Item", _editModel.SprintFeedbackItemId,
                    value => _editModel.SprintFeedbackItemId = value, () => _editModel.SprintFeedbackItemId);
            }

            // The switch is offered only while no story has been created from this item yet.
            if (_editModel.ResultingProjectStory == null)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "col-md-12");
                builder.OpenComponent<HxSwitch>(29);
                builder.AddAttribute(30, "Text", "Create new story");
                builder.AddAttribute(31, "Value", _editModel.CreateProjectStory);
                builder.AddAttribute(32, "ValueExpression", (Expression<Func<bool>>)(() => _editModel.CreateProjectStory));
                builder.AddAttribute(33, "CssClass", "small text-muted");
                builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<bool>(this, CreateProjectStoryChanged));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // When CreateProjectStory is true, the new-story fields are shown and take precedence
            // over the read-only resulting story card in the else branch.
            if (_editModel.CreateProjectStory)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "col-md-12");
                builder.OpenComponent<HxInputText>(37);
                builder.AddAttribute(38, "Label", "Story Title");
                builder.AddAttribute(39, "LabelCssClass", "small text-muted");
                builder.AddAttribute(40, "Value", _editModel.NewProjectStoryTitle);
                builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => _editModel.NewProjectStoryTitle = value)));
                builder.AddAttribute(42, "ValueExpression", (Expression<Func<string>>)(() => _editModel.NewProjectStoryTitle));
                builder.CloseComponent();
                builder.CloseElement();

                // The epic, sprint and user choices come from the lists loaded in LoadDataAsync
                // and show "Loading..." until those loads finish.
                RenderSelect(builder, 43, _projectEpics, p => p.Name, p => p.Value,
                    "Select an epic...", "New story epic", _editModel.NewProjectStoryEpicId,
                    value => _editModel.NewProjectStoryEpicId = value, () => _editModel.NewProjectStoryEpicId);

                RenderSelect(builder, 44, _sprints, p => p.Name, p => p.Value,
                    "Select a sprint...", "New story sprint", _editModel.NewProjectStorySprintId,
                    value => _editModel.NewProjectStorySprintId = value, () => _editModel.NewProjectStorySprintId);

                RenderSelect(builder, 45, _users, p => p.Name, p => p.Value,
                    "Select a user...", "Assign new story to", _editModel.NewProjectStoryAssignedToId,
                    value => _editModel.NewProjectStoryAssignedToId = value, () => _editModel.NewProjectStoryAssignedToId);
            }
            else if (_editModel.ResultingProjectStory != null)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "col-md-12");
                builder.OpenComponent<HxCard>(48);
                builder.AddAttribute(49, "CssClass", "");
                builder.AddAttribute(50, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(0, "Resulting Story");
                }));
                builder.AddAttribute(51, "BodyTemplate", (RenderFragment)BuildResultingStory);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Read-only summary of the story created from this item. The name is always shown; epic,
        /// assignee and sprint appear only when they are set.
        /// </summary>
        private void BuildResultingStory(RenderTreeBuilder builder)
        {
            var story = _editModel.ResultingProjectStory;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row gy-2");

            RenderDetailRow(builder, 2, "Story", story.Name);

            if (story.ProjectEpic != null)
            {
                RenderDetailRow(builder, 3, "Epic:", story.ProjectEpic.Name);
            }

            if (story.AssignedTo != null)
            {
                RenderDetailRow(builder, 4, "Assign To::", story.AssignedTo.Name);
            }

            if (story.Sprint != null)
            {
                RenderDetailRow(builder, 5, "Sprint:", story.Sprint.Name);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The Cancel button only hides the panel. Edits stay in _editModel until the next
        /// AddEditAsync resets it.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100");
            builder.AddMarkupContent(2, "<div style=\"float: left;\"></div>\r\n");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "text-align: right;");

            builder.OpenComponent<HxButton>(5);
            builder.AddAttribute(6, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddAttribute(7, "Text", "Cancel");
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
            builder.CloseComponent();

            // HxSubmit sits outside the EditForm and submits it through FormId "editForm". That
            // value must match the id given to the EditForm in BuildBody, or Save is never
            // reached.
            builder.OpenComponent<HxSubmit>(9);
            builder.AddAttribute(10, "FormId", "editForm");
            builder.AddAttribute(11, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Save")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one labelled nullable select bound to a string id. OpenRegion gives each call
        /// its own sequence space, so the inner numbers 0 to 14 can repeat across calls as long as
        /// each call site passes a distinct outer sequence, as the ones in BuildFormFields do.
        /// </summary>
        private void RenderSelect<TItem>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> data,
            Func<TItem, string> textSelector, Func<TItem, string> valueSelector,
            string nullText, string label, string value,
            Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-12");
            builder.OpenComponent<HxSelect<string, TItem>>(2);
            builder.AddAttribute(3, "Data", data);
            // AutoSort is off, so items keep the order of the data passed in.
            builder.AddAttribute(4, "AutoSort", false);
            builder.AddAttribute(5, "TextSelector", textSelector);
            builder.AddAttribute(6, "ValueSelector", valueSelector);
            // Nullable adds an empty choice labelled with nullText, so a selection can be cleared
            // back to null.
            builder.AddAttribute(7, "Nullable", (bool?)true);
            builder.AddAttribute(8, "NullText", nullText);
            builder.AddAttribute(9, "NullDataText", "Loading...");
            builder.AddAttribute(10, "Label", label);
            builder.AddAttribute(11, "LabelCssClass", "text-muted small");
            builder.AddAttribute(12, "Value", value);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddAttribute(14, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one label and value pair as a 4/8 column split inside the surrounding row,
        /// wrapped in a region so that callers pass only one sequence number each.
        /// </summary>
        private static void RenderDetailRow(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-4");
            builder.AddContent(2, label);
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-8");
            builder.AddContent(5, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returning InteractiveWebAssemblyRenderMode(false) runs the component in WebAssembly with
        /// prerendering disabled, so it is not rendered first on the server.
        /// </summary>
        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
