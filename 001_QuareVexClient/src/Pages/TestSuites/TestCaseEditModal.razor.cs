/*
 * A side-panel form adds, edits and deletes a single test case through TestSuiteService, with its
 * whole UI built by hand in BuildRenderTree. A parent calls AddEdit with a section id and an
 * optional test case id. AddEdit loads or creates the model, rebuilds the EditContext and opens
 * the HxOffcanvas captured by reference. "Save & continue" submits the EditForm and keeps the
 * panel open with the saved record reloaded. "Save" validates, saves and then closes. Delete and
 * Close hide the panel and raise ModalClosed, and server errors go into _additionalErrors, which
 * the details tab shows above the Name field.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Services;
using QuareVex.Shared.Models.TestSuites;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;

namespace QuareVex.Client.Pages.TestSuites
{
    /// <summary>
    /// Callers must be authorized, and the nested attribute at the end of the class makes the
    /// component run in the browser over WebAssembly with prerendering turned off.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [InteractiveWebAssemblyWithoutPrerendering]
    public class TestCaseEditModal : ComponentBase
    {
        #region Injectables
        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        TestSuiteService TestSuiteService { get; set; }

        [Inject]
        ProjectService ProjectService { get; set; }

        [Inject]
        ApplicationService ApplicationService { get; set; }

        [Inject]
        ClientService ClientService { get; set; }

        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        #endregion
        #region Properties
        /// <summary>
        /// Raised by HandleCloseClick after the panel hides, and also passed to the offcanvas as
        /// its OnClosed callback, so the parent can refresh its list.
        /// </summary>
        [Parameter]
        public EventCallback ModalClosed { get; set; }
        private string Title => IsNew ? "Add Test Case" : "Edit Test Case";
        private TestCaseEditModel TestCaseEditModel { get; set; } = new TestCaseEditModel();

        /// <summary>
        /// A model with a null Id counts as new. This drives the title, the Cancel/Close label and
        /// whether OnValidSubmit adds or updates.
        /// </summary>
        private bool IsNew => TestCaseEditModel?.Id == null;

        /// <summary>
        /// Holds the tab the user last picked so that re-renders keep it. HxTabPanel only reads
        /// InitialActiveTabId as its starting value.
        /// </summary>
        private string _persistentTabId = "details";

        public bool shouldsubmit { get; set; }
        public bool entersubmit { get; set; }

        /// <summary>
        /// Error messages from the server that are not tied to a field. Each save or delete attempt
        /// replaces or clears the list, and RenderDetails lists them.
        /// </summary>
        private List<string> _additionalErrors = new List<string>();

        /// <summary>
        /// True while a save request is in flight. It disables both save buttons in the footer.
        /// </summary>
        private bool _saving;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree after the first render. Until then
        /// AddEdit does nothing and RenderBody draws no form.
        /// </summary>
        private HxOffcanvas? _addEditTestCaseModal;

        /// <summary>
        /// Rebuilt by LoadData for every model it loads, because an EditContext is bound to one
        /// model instance and its validation state.
        /// </summary>
        private EditContext EditContext { get; set; }
        #endregion

        #region Methods
        protected override async Task OnInitializedAsync()
        {

        }

        // Method to handle valid form submission
        private async Task OnValidSubmit()
        {
            // Clearing the old errors first means the list only holds what this attempt returns.
            _saving = true;
            _additionalErrors.Clear();

            if (IsNew)
            {
                var response = await TestSuiteService.AddTestCase(TestCaseEditModel);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    // On success the new test case is reloaded by the id the server returned in
                    // response.Data. The form then switches to edit mode: the title becomes "Edit
                    // Test Case" and the Delete button appears.
                    await LoadData(TestCaseEditModel.TestCaseSectionId, response.Data);
                }
                else
                {
                    // ApiResponseHelper maps server validation onto the EditContext and returns
                    // the remaining messages, which replace the error list.
                    _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, response);
                }
            }
            else
            {
                var response = await TestSuiteService.UpdateTestCase(TestCaseEditModel);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    // Reloading after an update shows the values as the server now holds them,
                    // with a fresh EditContext.
                    await LoadData(TestCaseEditModel.TestCaseSectionId, TestCaseEditModel.Id);
                }
                else
                {
                    _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, response);
                }
            }

            _saving = false;
        }

        //https://github.com/havit/Havit.Blazor/issues/941
        private async Task SaveAndClose()
        {
            // EditContext is null until LoadData has run at least once.
            if (EditContext is null)
            {
                return;
            }

            // The Save button is a plain button, not a submit button, so the EditForm does not
            // validate for it. Validation is run here by hand before saving.
            if (!EditContext.Validate())
            {
                // Form validation failed, do not proceed.
                return;
            }

            shouldsubmit = true;
            await OnValidSubmit();

            // The panel closes only when the save left no server messages and no field validation
            // messages. Otherwise it stays open so the errors can be read.
            if ((_additionalErrors is not null && _additionalErrors.Count > 0) || EditContext.GetValidationMessages().Any())
            {
                return;
            }
            await HandleCloseClick();
        }

        /// <summary>
        /// If a non-null id is given, the case is fetched. If the service returns null, a blank
        /// model tied to sectionId is used instead, so the form falls back to add mode. With no id,
        /// a new model is created for the section.
        /// </summary>
        protected async Task LoadData(string? sectionId, string? id = null)
        {
            if (id is not null)
            {
                var data = await TestSuiteService.GetTestCase(id);

                if (data is null)
                {
                    data = new TestCaseEditModel();
                    data.TestCaseSectionId = sectionId;
                }

                TestCaseEditModel = data;
            }
            else
            {
                TestCaseEditModel = new TestCaseEditModel
                {
                    TestCaseSectionId = sectionId
                };
            }

            EditContext = new EditContext(TestCaseEditModel);
            // LoadData is also called outside the normal event flow (from AddEdit before the panel
            // opens), so a re-render is requested here explicitly.
            StateHasChanged();
        }

        /// <summary>
        /// The public way in for the parent component. It resets errors, loads the model, then
        /// shows the panel, so the form is ready before the panel is visible.
        /// </summary>
        public async Task AddEdit(string sectionId, string? id = null)
        {
            if (_addEditTestCaseModal is null)
            {
                return;
            }
            _additionalErrors.Clear();
            await LoadData(sectionId, id);
            await _addEditTestCaseModal.ShowAsync();
        }

        /// <summary>
        /// Records that the Enter key was pressed, so that ShouldISubmit can tell a keyboard submit
        /// apart from a click.
        /// </summary>
        public void PreventSubmit(KeyboardEventArgs ev)
        {
            if (ev.Key == "Enter")
            {
                entersubmit = true;
            }
        }

        /// <summary>
        /// Example: after Enter, entersubmit is true, so shouldsubmit becomes false. A plain click
        /// leaves entersubmit false, so shouldsubmit becomes true. The Enter flag is reset in both
        /// cases, so it applies to one submit only.
        /// </summary>
        public void ShouldISubmit()
        {
            if (entersubmit)
            {
                shouldsubmit = false;
            }
            else
            {
                shouldsubmit = true;
            }
            entersubmit = false;
        }

        private async Task Delete()
        {
            _additionalErrors.Clear();

            // Nothing is deleted unless the user confirms in the message box. Cancelling leaves
            // the form as it is.
            if (await MessageBox.ConfirmAsync("Delete Test Case", $"Are you sure you want to delete test {TestCaseEditModel.Name}?"))
            {
                var response = await TestSuiteService.DeleteTestCase(TestCaseEditModel.Id);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await HandleCloseClick();
                }
                else
                {
                    // Failure messages from the delete response are shown in the same error block
                    // that saves use.
                    _additionalErrors = response.AdditionalErrors;
                }
            }
        }

        private async Task HandleCloseClick()
        {
            if (_addEditTestCaseModal is null)
            {
                return;
            }
            // The panel is hidden before ModalClosed is raised, so the parent reacts after the
            // panel is gone.
            await _addEditTestCaseModal.HideAsync();
            await ModalClosed.InvokeAsync();
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Render-tree sequence numbers are fixed constants so that Blazor's diffing can match
        /// frames between renders. They must stay unique and in the same order when this tree is
        /// edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxOffcanvas>(0);
            builder.AddComponentParameter(1, "Size", (OffcanvasSize?)OffcanvasSize.Large);
            builder.AddComponentParameter(2, "OnClosed", EventCallback.Factory.Create(this, ModalClosed));
            builder.AddComponentParameter(3, "ShowCloseButton", (bool?)false);
            // A static backdrop means clicking outside the panel does not close it. It closes only
            // through the footer buttons or code.
            builder.AddComponentParameter(4, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
            builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)RenderHeader);
            builder.AddAttribute(9, "BodyTemplate", (RenderFragment)RenderBody);
            builder.AddAttribute(46, "FooterTemplate", (RenderFragment)RenderFooter);
            builder.AddComponentReferenceCapture(78, value => _addEditTestCaseModal = (HxOffcanvas)value);
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "h5");
            builder.AddAttribute(7, "class", "mb-0");
            builder.AddContent(8, Title);
            builder.CloseElement();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // Skipping the form until the panel reference exists means the EditForm is not built
            // before AddEdit has given it an EditContext.
            if (_addEditTestCaseModal is null)
            {
                return;
            }

            builder.OpenComponent<EditForm>(10);
            // The Id "TestSuiteForm" is what the footer's HxSubmit points at through FormId, so
            // changing one requires changing the other.
            builder.AddComponentParameter(11, "Id", "TestSuiteForm");
            // Runs only after EditForm's own validation passes, which is the path for the "Save &
            // continue" submit button.
            builder.AddComponentParameter(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddComponentParameter(13, "EditContext", EditContext);
            builder.AddAttribute(14, "ChildContent", (RenderFragment<EditContext>)(context => RenderTabs));
            builder.CloseComponent();
        }

        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxTabPanel>(15);
            builder.AddComponentParameter(16, "NavVariant", NavVariant.Underline);
            builder.AddComponentParameter(17, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            builder.AddComponentParameter(18, "InitialActiveTabId", _persistentTabId);
            builder.AddComponentParameter(19, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, tabId => _persistentTabId = tabId));
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(tabsBuilder =>
            {
                tabsBuilder.OpenComponent<HxTab>(21);
                tabsBuilder.AddComponentParameter(22, "Title", "Details");
                tabsBuilder.AddComponentParameter(23, "Id", "details");
                tabsBuilder.AddAttribute(24, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<HxCard>(25);
                    contentBuilder.AddAttribute(26, "BodyTemplate", (RenderFragment)RenderDetails);
                    contentBuilder.CloseComponent();
                }));
                tabsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderDetails(RenderTreeBuilder builder)
        {
            // Hooks the model's data-annotation rules into the EditContext cascaded by the
            // EditForm.
            builder.OpenComponent<DataAnnotationsValidator>(27);
            builder.CloseComponent();

            if (_additionalErrors != null && _additionalErrors.Count > 0)
            {
                builder.OpenElement(28, "div");
                // Bootstrap displays an .invalid-feedback element only when a preceding sibling
                // has .is-invalid, so this empty marker makes the error list visible.
                builder.AddMarkupContent(29, "<div class=\"is-invalid\"></div>\r\n                                            ");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "invalid-feedback");
                foreach (var error in _additionalErrors)
                {
                    builder.OpenElement(32, "div");
                    builder.AddContent(33, error);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // ValueExpression lets the input find its field in the EditContext, so validation
            // messages for Name show under it.
            Expression<Func<string>> nameExpression = () => TestCaseEditModel.Name;

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "row gy-2");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "col-12");
            builder.OpenComponent<HxInputTextArea>(38);
            builder.AddComponentParameter(39, "Label", "Name");
            builder.AddComponentParameter(40, "rows", "4");
            builder.AddComponentParameter(41, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(42, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddComponentParameter(43, "Value", TestCaseEditModel.Name);
            builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TestCaseEditModel.Name = value));
            builder.AddComponentParameter(45, "ValueExpression", nameExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "w-100");

            // An Id that is null, empty or whitespace hides the Delete button.
            if (!string.IsNullOrWhiteSpace(TestCaseEditModel.Id))
            {
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "style", "float: left;");
                builder.OpenComponent<HxButton>(51);
                builder.AddComponentParameter(52, "Text", "Delete");
                builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await Delete()));
                builder.AddComponentParameter(54, "Color", (ThemeColor?)ThemeColor.Danger);
                builder.AddComponentParameter(55, "Outline", (bool?)true);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "style", "float: right;");

            builder.OpenComponent<HxButton>(58);
            builder.AddComponentParameter(59, "CssClass", "me-1");
            builder.AddComponentParameter(60, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddComponentParameter(61, "Text", IsNew ? "Cancel" : "Close");
            builder.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCloseClick));
            builder.CloseComponent();
            builder.AddMarkupContent(63, "\r\n                ");

            // A submit button placed outside the form, tied to it by FormId. It saves through
            // OnValidSubmit and leaves the panel open.
            builder.OpenComponent<HxSubmit>(64);
            builder.AddComponentParameter(65, "FormId", "TestSuiteForm");
            builder.AddComponentParameter(66, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddComponentParameter(67, "Outline", (bool?)true);
            builder.AddComponentParameter(68, "Enabled", (bool?)!_saving);
            builder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShouldISubmit));
            builder.AddAttribute(70, "ChildContent", (RenderFragment)(submitBuilder => submitBuilder.AddMarkupContent(71, "Save & continue")));
            builder.CloseComponent();
            builder.AddMarkupContent(72, "\r\n                ");

            // Unlike the submit button, this goes through SaveAndClose, which validates and saves
            // by hand and closes the panel only on success.
            builder.OpenComponent<HxButton>(73);
            builder.AddComponentParameter(74, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddComponentParameter(75, "Text", "Save");
            builder.AddComponentParameter(76, "Enabled", (bool?)!_saving);
            builder.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndClose));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion

        /// <summary>
        /// Declares interactive WebAssembly rendering with prerendering off, so the component is
        /// never rendered on the server first.
        /// </summary>
        private sealed class InteractiveWebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
