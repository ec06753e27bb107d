/*
 * A Blazor offcanvas panel for editing a statement-of-work epic. For an existing epic, it also
 * creates statement-of-work stories from stories picked in the linked project's epics. A caller
 * passes a model to ShowAsync, which loads the project epic tree when the model has a ProjectId
 * and then opens the panel through the HxOffcanvas reference captured during rendering. Save
 * creates or updates depending on whether EpicId is null; delete and story creation also call the
 * service. On success, each of these raises OnSave and hides the panel. The markup is built by
 * hand inside an AuthorizeView for the "Company User" policy, and the header and body render
 * nothing until a model has been shown.
 */
using System.Linq.Expressions;
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.StatementsOfWork;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using Microsoft.AspNetCore.Authorization;

// ReSharper disable FormatStringProblem

namespace QuareVex.Client.Pages.StatementsOfWork
{
    /// <summary>
    /// The nested attribute runs this component interactively in WebAssembly with prerendering
    /// turned off.
    /// </summary>
    [SowEpicEditOffcanvas.WebAssemblyRenderModeAttribute]
    public class SowEpicEditOffcanvas : ComponentBase
    {
        /// <summary>
        /// Filled by the reference capture in RenderAuthorized, so it stays null until the
        /// authorized branch has rendered once; ShowAsync, Save and the hide calls dereference it
        /// with the null-forgiving operator and rely on that first render.
        /// </summary>
        private HxOffcanvas? _offcanvas;
        /// <summary>
        /// The instance passed to ShowAsync; the input bindings in RenderDetailsFields write
        /// straight into it as the user types.
        /// </summary>
        private SowEpicEditModel? _model;
        private List<ProjectEpicViewModel>? _projectEpics;
        /// <summary>
        /// Flat list of tree nodes, with epics and their stories linked by Parent; RenderProjectTab
        /// renders nothing while it is null.
        /// </summary>
        private List<TreeItem>? _projectEpicsTreeItems;

        [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
        [Inject] private ProjectService ProjectService { get; set; } = null!;
        [Inject] private SowService SowService { get; set; } = null!;
        [Inject] private StateContainer StateContainer { get; set; } = null!;
        [Inject] private IAuthorizationService AuthService { get; set; } = null!;

        /// <summary>
        /// Matches the Id of the first HxTab; updated by ActiveTabIdChanged and never reset, so
        /// later re-renders and later openings start on the last chosen tab.
        /// </summary>
        private string _persistentTabId = "details";
        public TreeViewCheckBoxMode CheckBoxMode { get; set; } = TreeViewCheckBoxMode.Multiple;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Each entry is rendered as its own div inside the invalid-feedback block of the Details
        /// tab.
        /// </summary>
        private List<string> _additionalErrors = [];
        private List<string> _storiesInEpic = [];

        /// <summary>
        /// Rebuilds the tree from the project's epics: each epic becomes a root node with no
        /// parent, HasChildren true and no story. Each story becomes a child keyed by EpicStoryId,
        /// with Parent set to its epic's EpicId and the story model attached. Stories listed in
        /// storiesInEpic are left out. Example: epic E1 with stories S1 and S2 and storiesInEpic
        /// ["S2"] yields nodes E1 and S1 only. An epic whose stories are all excluded still appears
        /// as a node.
        /// </summary>
        private async Task LoadProjectEpics(List<string>? storiesInEpic)
        {
            if ( _model?.ProjectId == null )
                return;

            _projectEpics = await ProjectService.GetProjectEpics(_model.ProjectId);
            _projectEpicsTreeItems = [];
            // Clears checks from any earlier opening so the new tree and the enabled state of the
            // add button start empty.
            CheckedItems = [];
            foreach ( var epic in _projectEpics )
            {
                var item = new TreeItem(epic.EpicId, null, epic.Name, SvgIcon.Folder, true, null);
                _projectEpicsTreeItems.Add(item);
                foreach ( var story in epic.Stories )
                {
                    var storyItem = new TreeItem(story.EpicStoryId, epic.EpicId, story.Name, SvgIcon.File, false, story);
                    // A null list means no filtering; otherwise the check is a linear Contains on
                    // the story ids.
                    if ( storiesInEpic == null || !storiesInEpic.Contains(story.EpicStoryId) )
                        _projectEpicsTreeItems.Add(storyItem);
                }
            }
            // Assigning every node as expanded makes the tree open fully on first display.
            ExpandedItems = _projectEpicsTreeItems;
        }

        /// <summary>
        /// Must be called after the component has rendered for an authorized user, because the
        /// offcanvas reference comes from that render. The project tree is loaded before the panel
        /// opens so the Project tab has data when first shown.
        /// </summary>
        public async Task ShowAsync(SowEpicEditModel model, List<string>? storiesInEpic = null)
        {
            _model = model;
            if ( _model?.ProjectId != null )
                await LoadProjectEpics(storiesInEpic);
            await _offcanvas!.ShowAsync();
        }

        /// <summary>
        /// Wired as the EditForm's OnValidSubmit, so it runs only after DataAnnotations validation
        /// passes. A null EpicId means a new epic and goes to create; otherwise the epic is
        /// updated. Only a status of exactly 200 OK counts as success. On success, OnSave is raised
        /// before hiding so the parent can refresh while the panel closes.
        /// </summary>
        public async Task Save()
        {
            if ( _model == null )
                return;
            HttpResponseMessage result;
            if ( _model.EpicId == null )
                result = await SowService.CreateSowEpic(_model);
            else
                result = await SowService.UpdateSowEpic(_model);
            if ( result.StatusCode == HttpStatusCode.OK )
            {
                MessengerService.AddInformation("Epic successfully saved");
                await OnSave.InvokeAsync();
                await _offcanvas!.HideAsync();
            }
            else
                MessengerService.AddInformation("Failed to create epic");
        }

        /// <summary>
        /// Returns early without a ProjectId or when nothing is checked. Each checked story node
        /// becomes one statement-of-work story, created sequentially with an awaited call per
        /// story. A non-OK response marks the batch as failed but does not stop the loop, so
        /// stories created before or after a failure remain. Only when every call returns 200 are
        /// OnSave raised and the panel hidden; otherwise it stays open with a message.
        /// </summary>
        public async Task CreateSowStoriesFromProjectStories()
        {
            if ( _model?.ProjectId == null || !CheckedItems.Any() )
                return;
            // ReSharper disable once SuggestVarOrType_SimpleTypes
            bool success = true;
            foreach ( var item in CheckedItems )
            {
                // The tree binds IEnumerable<object>, so checked entries come back as object and
                // are cast back to the node type.
                var treeItem = item as TreeItem;
                // Epic nodes carry no story and are skipped. Checking an epic also checks its
                // children, and those children are handled individually here.
                if ( treeItem?.Story != null )
                {
                    // The project story's EpicStoryId is used as both StoryId and ProjectStoryId.
                    // StatementOfWorkEpicId comes from the edited epic, which is set because the
                    // Project tab is enabled only for existing epics.
                    var story = new SowStoryEditModel
                    {
                        Name = treeItem.Story.Name,
                        Description = treeItem.Story.Description,
                        StoryId = treeItem.Story.EpicStoryId,
                        StatementOfWorkEpicId = _model.EpicId,
                        StatementOfWorkId = _model.StatementOfWorkId,
                        ProjectStoryId = treeItem.Story.EpicStoryId,
                        ProjectEpicId = treeItem.Story.EpicId,
                        ProjectId = _model.ProjectId,
                        EstimatedHours = treeItem.Story.EstimatedHours,
                        ActualHours = treeItem.Story.ActualHours
                    };
                    var result = await SowService.CreateSowStory(story);
                    if ( result.StatusCode != HttpStatusCode.OK )
                        success = false;
                }
            }
            if ( success )
            {
                MessengerService.AddInformation("Stories successfully created");
                await OnSave.InvokeAsync();
                await _offcanvas!.HideAsync();
            }
            else
                MessengerService.AddInformation("Failed to create stories");
        }

        [Inject] protected IHxMessageBoxService MessageBox { get; set; } = null!;
        /// <summary>
        /// Raised after a successful save, a fully successful story creation, or a delete.
        /// </summary>
        [Parameter] public EventCallback OnSave { get; set; }

        /// <summary>
        /// Reachable only from the Delete button, which is rendered only when EpicId is non-blank;
        /// the null-forgiving operators rely on that. Declining the confirmation does nothing. On a
        /// non-OK response, the panel stays open and an error is shown.
        /// </summary>
        private async Task DeleteSowEpic()
        {
            if ( await MessageBox.ConfirmAsync("Delete Epic", $"Are you sure you want to delete epic {this._model!.Title}?") )
            {
                var response = await SowService.DeleteSowEpic(_model!.EpicId!);
                if ( response.StatusCode == HttpStatusCode.OK )
                {
                    await OnSave.InvokeAsync();
                    await _offcanvas!.HideAsync();
                }
                else
                    MessengerService.AddError("Failed to delete epic");
            }
        }

        /// <summary>
        /// Wraps everything in a TelerikLayout and an AuthorizeView for the "Company User" policy.
        /// The authorized branch renders the offcanvas; the unauthorized branch redirects to the
        /// site root.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<AuthorizeView>(2);
                layout.AddComponentParameter(3, "Policy", "Company User");
                // The authentication state is ignored; each lambda returns the method group, which
                // acts as the RenderFragment.
                layout.AddComponentParameter(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderAuthorized));
                layout.AddComponentParameter(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => RenderNotAuthorized));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderNotAuthorized(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RedirectTo>(0);
            builder.AddComponentParameter(1, "Url", "/");
            builder.CloseComponent();
        }

        /// <summary>
        /// The inline styles size each tab's content to the viewport height minus 230px with
        /// vertical scrolling, and set the editor's font. The large offcanvas has a static backdrop
        /// and no close button, so clicking outside does not close it, and it closes through
        /// Cancel, Save or Delete.
        /// </summary>
        private void RenderAuthorized(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0,
                "<style>\n" +
                ".sc-tab {\n    height: calc(100vh - 230px);\n    overflow-y: auto;\n    overflow-x: hidden;\n}\n\n" +
                ".SowEpicEditOffcanvas div.k-editor-content div.k-content {\n    font-family: 'Figtree', sans-serif !important;\n}\n" +
                "</style>");
            builder.OpenComponent<HxOffcanvas>(1);
            builder.AddComponentParameter(2, "Size", OffcanvasSize.Large);
            builder.AddComponentParameter(3, "Backdrop", OffcanvasBackdrop.Static);
            builder.AddComponentParameter(4, "ShowCloseButton", false);
            builder.AddComponentParameter(5, "HeaderTemplate", (RenderFragment)RenderHeader);
            builder.AddComponentParameter(6, "BodyTemplate", (RenderFragment)RenderBody);
            // Stores the HxOffcanvas instance that ShowAsync and the hide calls use.
            builder.AddComponentReferenceCapture(7, value => _offcanvas = (HxOffcanvas)value);
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Until ShowAsync supplies a model, the header stays empty. The title reads "New Epic"
            // when EpicId is null.
            if ( _model == null || _offcanvas == null )
                return;
            builder.OpenElement(0, "h5");
            builder.AddAttribute(1, "class", "mb-0");
            builder.AddContent(2, _model.EpicId == null ? "New Epic" : "Edit Epic");
            builder.CloseElement();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // Skips rendering the form before a model exists, since the field bindings dereference
            // the model.
            if ( _model == null || _offcanvas == null )
                return;
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", _model);
            builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the form contents in order: the validator that enforces the model's data
        /// annotations, the tab panel, then a button row with Delete floated left and Cancel and
        /// Save floated right.
        /// </summary>
        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<HxTabPanel>(1);
            builder.AddComponentParameter(2, "NavVariant", NavVariant.Underline);
            // Only the active tab's content is rendered, so switching tabs re-renders that tab
            // from the current fields.
            builder.AddComponentParameter(3, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            builder.AddComponentParameter(4, "InitialActiveTabId", _persistentTabId);
            builder.AddComponentParameter(5, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, tabId => { _persistentTabId = tabId; }));
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)RenderTabs);
            builder.CloseComponent();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            builder.AddAttribute(9, "style", "margin-top: 8px;");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-md");
            // Delete is offered only for an epic that already has an id.
            if ( !string.IsNullOrWhiteSpace(_model?.EpicId) )
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "style", "float: left;");
                builder.OpenComponent<HxButton>(14);
                builder.AddComponentParameter(15, "Text", "Delete");
                builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteSowEpic));
                builder.AddComponentParameter(17, "Color", ThemeColor.Danger);
                builder.AddComponentParameter(18, "Outline", true);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "style", "float: right;");
            builder.OpenComponent<HxButton>(21);
            // Cancel only hides the panel; it neither saves nor raises OnSave.
            builder.AddComponentParameter(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas!.HideAsync()));
            builder.AddComponentParameter(23, "Color", ThemeColor.Secondary);
            builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();
            // The submit button triggers EditForm validation, which leads to Save when the form is
            // valid.
            builder.OpenComponent<HxSubmit>(25);
            builder.AddComponentParameter(26, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(27, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxTab>(0);
            builder.AddComponentParameter(1, "Title", "Details");
            builder.AddComponentParameter(2, "Id", "details");
            builder.AddComponentParameter(3, "ContentCssClass", "sc-tab");
            builder.AddComponentParameter(4, "Content", (RenderFragment)RenderDetailsTab);
            builder.CloseComponent();

            builder.OpenComponent<HxTab>(5);
            builder.AddComponentParameter(6, "Title", "Project");
            builder.AddComponentParameter(7, "Id", "project");
            builder.AddComponentParameter(8, "ContentCssClass", "sc-tab");
            // The Project tab is enabled only for an existing epic, because created stories need
            // the epic's id.
            builder.AddComponentParameter(9, "Enabled", _model!.EpicId != null);
            builder.AddComponentParameter(10, "Content", (RenderFragment)RenderProjectTab);
            builder.CloseComponent();
        }

        private void RenderDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The empty is-invalid sibling lets Bootstrap display the following invalid-feedback
            // block, which is otherwise hidden.
            builder.AddMarkupContent(1, "<div class=\"is-invalid\"></div>");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "invalid-feedback");
            foreach ( var error in _additionalErrors )
            {
                builder.OpenElement(4, "div");
                builder.AddContent(5, error);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<HxCard>(6);
            builder.AddComponentParameter(7, "CssClass", "");
            builder.AddComponentParameter(8, "BodyTemplate", (RenderFragment)RenderDetailsFields);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each input is bound by Value, ValueChanged and ValueExpression; the expression lets the
        /// input find validation messages for that model property in the EditContext.
        /// </summary>
        private void RenderDetailsFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row gy-2");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-12");
            builder.OpenComponent<HxInputText>(4);
            builder.AddComponentParameter(5, "Label", "Title");
            builder.AddComponentParameter(6, "ValidationMessageMode", ValidationMessageMode.Regular);
            builder.AddComponentParameter(7, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(8, "InputCssClass", "");
            builder.AddComponentParameter(9, "Value", _model!.Title);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model!.Title = value; }));
            builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => _model!.Title));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-12");
            builder.AddMarkupContent(14, "<label class=\"small text-muted mb-2\">Description</label>");
            builder.OpenComponent<TelerikEditor>(15);
            builder.AddComponentParameter(16, "Height", "300px");
            builder.AddComponentParameter(17, "EditMode", Telerik.Blazor.EditorEditMode.Div);
            builder.AddComponentParameter(18, "Class", "");
            builder.AddComponentParameter(19, "Value", _model!.Description);
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model!.Description = value; }));
            builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<string>>)(() => _model!.Description));
            // When pasting, Word list markup is converted and Word classes, styles, HTML comments
            // and all attributes are stripped before the content reaches the description.
            builder.AddComponentParameter(22, "EditorSettings", (RenderFragment)(settings =>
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

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-md-12");
            builder.OpenComponent<HxInputTextArea>(25);
            builder.AddComponentParameter(26, "Label", "Internal Note");
            builder.AddComponentParameter(27, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(28, "InputCssClass", "");
            builder.AddComponentParameter(29, "Value", _model!.InternalNote);
            builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _model!.InternalNote = value; }));
            builder.AddComponentParameter(31, "ValueExpression", (Expression<Func<string>>)(() => _model!.InternalNote));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col-md-3");
            builder.OpenComponent<HxInputNumber<int>>(34);
            builder.AddComponentParameter(35, "Label", "Display Order");
            // The display order is an int, so no decimals are shown.
            builder.AddComponentParameter(36, "Decimals", 0);
            builder.AddComponentParameter(37, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(38, "InputCssClass", "");
            builder.AddComponentParameter(39, "Value", _model!.SortOrder);
            builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _model!.SortOrder = value; }));
            builder.AddComponentParameter(41, "ValueExpression", (Expression<Func<int>>)(() => _model!.SortOrder));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-md-3");
            builder.OpenComponent<HxInputNumber<decimal?>>(44);
            builder.AddComponentParameter(45, "Label", "Epic Cost");
            // The cost allows two decimals, and the nullable type permits an empty value.
            builder.AddComponentParameter(46, "Decimals", 2);
            builder.AddComponentParameter(47, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(48, "InputCssClass", "");
            builder.AddComponentParameter(49, "Value", _model!.EstimatedCost);
            builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _model!.EstimatedCost = value; }));
            builder.AddComponentParameter(51, "ValueExpression", (Expression<Func<decimal?>>)(() => _model!.EstimatedCost));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "col-md-3");
            builder.OpenComponent<HxInputNumber<decimal?>>(54);
            builder.AddComponentParameter(55, "Label", "# of Sprints");
            // The sprint count is held as a nullable decimal but entered with zero decimals.
            builder.AddComponentParameter(56, "Decimals", 0);
            builder.AddComponentParameter(57, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(58, "InputCssClass", "");
            builder.AddComponentParameter(59, "Value", _model!.EstimatedNumberOfSprints);
            builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _model!.EstimatedNumberOfSprints = value; }));
            builder.AddComponentParameter(61, "ValueExpression", (Expression<Func<decimal?>>)(() => _model!.EstimatedNumberOfSprints));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders nothing until LoadProjectEpics has built the tree. Once it has, the tree, its
        /// checked and expanded items and the add button all read state set by that load.
        /// </summary>
        private void RenderProjectTab(RenderTreeBuilder builder)
        {
            if ( _projectEpicsTreeItems == null )
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md");
            builder.OpenComponent<TelerikTreeView>(4);
            // The flat node list is passed as IEnumerable<object>, which the tree view's Data
            // expects.
            builder.AddComponentParameter(5, "Data", (IEnumerable<object>)_projectEpicsTreeItems);
            builder.AddComponentParameter(6, "CheckBoxMode", CheckBoxMode);
            builder.AddComponentParameter(7, "CheckParents", CheckParents);
            builder.AddComponentParameter(8, "CheckChildren", CheckChildren);
            builder.AddComponentParameter(9, "CheckOnClick", CheckOnClick);
            builder.AddComponentParameter(10, "ExpandedItems", ExpandedItems);
            // Expand and collapse changes are written back so they survive re-renders.
            builder.AddComponentParameter(11, "ExpandedItemsChanged", EventCallback.Factory.Create<IEnumerable<object>>(this, items => { ExpandedItems = items; }));
            builder.AddComponentParameter(12, "CheckedItems", CheckedItems);
            // Writing checks back updates CheckedItems, which enables the add button and drives
            // story creation.
            builder.AddComponentParameter(13, "CheckedItemsChanged", EventCallback.Factory.Create<IEnumerable<object>>(this, items => { CheckedItems = items; }));
            builder.AddComponentParameter(14, "TreeViewBindings", (RenderFragment)(bindings =>
            {
                bindings.OpenComponent<TreeViewBinding>(0);
                // Nodes are linked into a hierarchy through Parent; the other bindings use the
                // default field names, which match TreeItem's Id, Text, Icon and HasChildren.
                bindings.AddComponentParameter(1, "ParentIdField", "Parent");
                bindings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row");
            builder.AddAttribute(17, "style", "margin-top: 20px;");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-md");
            builder.AddAttribute(20, "style", "text-align: center;");
            builder.OpenComponent<HxButton>(21);
            builder.AddComponentParameter(22, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(23, "Text", "Add Selected Stories to Epic");
            // Enabled only while at least one node is checked; CreateSowStoriesFromProjectStories
            // also returns early on an empty selection.
            builder.AddComponentParameter(24, "Enabled", CheckedItems.Any());
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateSowStoriesFromProjectStories));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }


        /// <summary>
        /// With parents, children and click checking all on, checking an epic selects all its
        /// listed stories.
        /// </summary>
        public bool CheckParents { get; set; } = true;

        public bool CheckChildren { get; set; } = true;

        public bool CheckOnClick { get; set; } = true;

        /// <summary>
        /// Assigned in LoadProjectEpics together with the tree items, so it is set whenever
        /// RenderProjectTab reaches the tree.
        /// </summary>
        public IEnumerable<object> ExpandedItems { get; set; }

        /// <summary>
        /// Reset to empty on each load; it holds both epic and story nodes as the tree reports
        /// them.
        /// </summary>
        public IEnumerable<object> CheckedItems { get; set; }

        /// <summary>
        /// One tree node: an epic node has Parent null, HasChildren true and no Story; a story node
        /// points to its epic and carries the project story that CreateSowStoriesFromProjectStories
        /// copies from.
        /// </summary>
        public class TreeItem
        {
            public TreeItem(string id, string parent, string text, ISvgIcon icon, bool hasChildren, ProjectStoryEditModel story)
            {
                Id = id;
                Parent = parent;
                Text = text;
                Icon = icon;
                HasChildren = hasChildren;
                Story = story;
            }
            public string Id { get; set; }
            public string Parent { get; set; }
            public string Text { get; set; }

            public ISvgIcon Icon { get; set; }
            public bool HasChildren { get; set; }
            public ProjectStoryEditModel Story { get; set; }
        }

        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
