/*
 * Edits one test suite in a large side panel whose markup is built by hand in BuildRenderTree
 * instead of from a Razor template. A parent opens it through AddEdit, which clears errors and
 * calls LoadData. LoadData fetches the suite or starts a blank one, fills every dropdown list and
 * builds a fresh EditContext, and only then is the panel shown. The footer buttons drive the save
 * paths: Save & continue submits the form into OnValidSubmit, Save runs SaveAndClose, and Clone
 * and Delete act on a suite that is already saved. Picking a client cascades into the project,
 * application and watcher choices, and closing through HandleCloseClick raises ModalClosed for the
 * parent.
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
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.TestSuites;
using QuareVex.Shared.Models.Users;
using QuareVex.Shared.Enums;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.TestSuites
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [TestSuiteEditModal.WebAssemblyWithoutPrerendering]
    public class TestSuiteEditModal : ComponentBase
    {
        /// <summary>
        /// Set to true by SaveAndClose and Clone. ShouldISubmit sets it on each Save &amp; continue
        /// click: false if an Enter key press was recorded since the last click, true otherwise.
        /// </summary>
        public bool shouldsubmit { get; set; } = false;
        /// <summary>
        /// Set by PreventSubmit when Enter is pressed. ShouldISubmit reads it and then clears it,
        /// so it only covers the next click.
        /// </summary>
        public bool entersubmit { get; set; } = false;


        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private TestSuiteService TestSuiteService { get; set; } = null!;
        [Inject] private UserService UserService { get; set; } = null!;
        [Inject] private ProjectService ProjectService { get; set; } = null!;
        [Inject] private ApplicationService ApplicationService { get; set; } = null!;
        [Inject] private ClientService ClientService { get; set; } = null!;
        /// <summary>
        /// MessengerService shows the toast after a successful clone, and MessageBox asks for
        /// confirmation before a delete.
        /// </summary>
        [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
        [Inject] protected IHxMessageBoxService MessageBox { get; set; } = null!;
        [Inject] private StateContainer StateContainer { get; set; } = null!;

        /// <summary>
        /// Raised by HandleCloseClick after the panel hides. It is also passed to the panel's
        /// OnClosed in BuildRenderTree, so the parent hears about the close that way too.
        /// </summary>
        [Parameter] public EventCallback ModalClosed { get; set; }
        /// <summary>
        /// Awaited in LoadWatchList to read the signed-in user's id, which is added as a default
        /// watcher on new suites.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; } = null!;
        [Inject] private IAuthorizationService AuthService { get; set; } = null!;


        /// <summary>
        /// Replaced as a whole object by LoadData. EditContext is rebuilt around each new instance,
        /// so any other code that swaps the model must also rebuild EditContext, or validation
        /// keeps tracking the old object.
        /// </summary>
        private TestSuiteEditModel TestSuiteEditModel { get; set; } = new TestSuiteEditModel();
        /// <summary>
        /// Remembers the active tab across re-renders. RenderTabs passes it in as
        /// InitialActiveTabId and writes it back from ActiveTabIdChanged.
        /// </summary>
        private string _persistentTabId = "details";


        private string Title => IsNew ? "Add Test Suite" : "Edit Test Suite";
        /// <summary>
        /// True while a save or clone request runs. It disables Clone, Save &amp; continue and Save
        /// in the footer.
        /// </summary>
        private bool _saving = false;
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it stays null until the first
        /// render. While it is null, AddEdit and HandleCloseClick return early and RenderBody draws
        /// nothing.
        /// </summary>
        private HxOffcanvas? _addEditTestSuiteModal;
        /// <summary>
        /// The dropdown sources start as null!. LoadData first replaces them with empty lists, then
        /// with service results.
        /// </summary>
        private IEnumerable<DropdownItem> _clients = null!;
        private IEnumerable<DropdownItem> _projects = null!;
        private IEnumerable<DropdownItem> _applications = null!;
        private IEnumerable<DropdownItem> _applicationEnvironments = null!;
        /// <summary>
        /// Loaded from GetObnoliaSelector in LoadData. It must be filled before LoadWatchList,
        /// which merges it into the watcher options.
        /// </summary>
        private IEnumerable<DropdownItem> _agilxUsers = null!;
        /// <summary>
        /// Data for the watcher multiselect: _agilxUsers plus the chosen client's users, without
        /// duplicates and sorted by name.
        /// </summary>
        private IEnumerable<DropdownItem> _companyAndClientUsers = null!;
        /// <summary>
        /// Server errors that ApiResponseHelper could not attach to a field, or the errors from a
        /// failed delete. RenderDetails shows them above the form.
        /// </summary>
        private List<string> _additionalErrors = new();

        /// <summary>
        /// A model with a null Id has not been saved yet. After a successful Add, LoadData reloads
        /// the suite by the returned id, so IsNew becomes false and the next save goes through
        /// Update.
        /// </summary>
        private bool IsNew => TestSuiteEditModel?.Id == null;

        /// <summary>
        /// Rebuilt in LoadData for each loaded model. It is null until the first LoadData, which is
        /// why SaveAndClose and Clone check it first.
        /// </summary>
        private EditContext EditContext { get; set; } = null!;

        /// <summary>
        /// Loads nothing here; the form is filled only when a caller invokes AddEdit.
        /// </summary>
        protected override async Task OnInitializedAsync() { }

        #region Save Methods

        /// <summary>
        /// Two callers reach this: the EditForm after its data-annotation checks pass (the Save
        /// &amp; continue submit), and SaveAndClose after its own Validate. IsNew picks Add or
        /// Update. On success the suite is reloaded by the id in response.Data, which also rebuilds
        /// EditContext. On failure ProcessServerValidation gets the EditContext and the response
        /// and returns the errors to list above the form.
        /// </summary>
        private async Task OnValidSubmit()
        {
            _saving = true;
            // Clears the previous attempt's errors so a successful save leaves none on screen.
            _additionalErrors.Clear();

            var response = IsNew
                            ? await TestSuiteService.Add(TestSuiteEditModel)
                            : await TestSuiteService.Update(TestSuiteEditModel);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
                await LoadData(response.Data);
            else
                _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, response);

            _saving = false;
        }

        /// <summary>
        /// The Save button is a plain HxButton, not a submit, so the EditForm never runs here and
        /// validation is called by hand. Closing waits for two checks: no leftover errors and no
        /// validation messages. After a success LoadData has already swapped in a fresh
        /// EditContext, so the message check reads that new context.
        /// </summary>
        private async Task SaveAndClose()
        {

            // Guards the case where the button is pressed before LoadData has created an
            // EditContext.
            if (EditContext == null) return;
            if (EditContext.Validate())
            {
                shouldsubmit = true;
                await OnValidSubmit();
                if ((_additionalErrors == null || _additionalErrors.Count == 0) && !EditContext.GetValidationMessages().Any())
                    await HandleCloseClick();
            }
        }

        /// <summary>
        /// Saves the current edits first, so the copy includes them, then asks the server to clone
        /// the suite by Id. The returned copy is loaded, so the panel goes on editing the new
        /// suite. The Clone button is rendered only when Id is set, so in practice Update runs here
        /// and Id is the saved suite's.
        /// </summary>
        private async Task Clone()
        {
            if (EditContext == null) return;

            if (EditContext.Validate())
            {
                _saving = true;
                shouldsubmit = true;
                var response = IsNew
                            ? await TestSuiteService.Add(TestSuiteEditModel)
                            : await TestSuiteService.Update(TestSuiteEditModel);

                // The clone is requested only after the save succeeds. If the save fails, its
                // errors are shown and no clone is attempted.
                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    var cloneResponse = await TestSuiteService.Clone(TestSuiteEditModel.Id);

                    if (cloneResponse.HttpResponseMessage.IsSuccessStatusCode)
                    {
                        MessengerService.AddInformation("Story cloned successfully");
                        await LoadData(cloneResponse.Data);
                    }
                    else
                        _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, cloneResponse);
                }
                else
                    _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, response);

                // _saving is set only inside the validated branch, so a form that fails validation
                // never disables the buttons.
                _saving = false;
            }
        }
        #endregion Save Methods






        #region Data Methods

        /// <summary>
        /// With no id, or when GetById returns null, the model is a blank one, so IsNew is true.
        /// Every list is emptied before loading so no dropdown keeps options from a previous suite.
        /// The order matters: _agilxUsers must be loaded before LoadWatchList merges it, and
        /// EditContext is built last, around the final model. StateHasChanged re-renders because
        /// this is also called outside Blazor's own event handling, for example from AddEdit.
        /// </summary>
        protected async Task LoadData(string? id = null)
        {
            TestSuiteEditModel = id != null
                                 ? (await TestSuiteService.GetById(id) ?? new TestSuiteEditModel())
                                 : new TestSuiteEditModel();

            _clients = new List<DropdownItem>();
            _projects = new List<DropdownItem>();
            _applications = new List<DropdownItem>();
            _applicationEnvironments = new List<DropdownItem>();
            _companyAndClientUsers = new List<DropdownItem>();

            _agilxUsers = new List<DropdownItem>();

            await LoadClients();

            // A suite with no client keeps empty project and application lists until a client is
            // picked.
            if (TestSuiteEditModel.ClientId != null)
            {
                await LoadProjects(TestSuiteEditModel.ClientId);
                await LoadApplications(TestSuiteEditModel.ClientId);
            }
            // Environments are fetched for the suite's ApplicationId, and only when an environment
            // is already chosen.
            if (TestSuiteEditModel.ApplicationEnvironmentId != null)
            {
                await LoadApplicationEnvironments(TestSuiteEditModel.ApplicationId);
            }
            _agilxUsers = await UserService.GetObnoliaSelector();
            await LoadWatchList();



            // A new EditContext drops the old messages and binds validation and field tracking to
            // the freshly loaded model.
            EditContext = new EditContext(TestSuiteEditModel);

            StateHasChanged();
        }

        private async Task LoadClients()
        {
            _clients = await ClientService.GetSelector();
        }

        /// <summary>
        /// Replaces the whole list, so earlier options never mix with the new client's.
        /// </summary>
        private async Task LoadProjects(string clientId)
        {
            _projects = await ProjectService.GetSelectorByClientId(clientId);
        }

        private async Task LoadApplications(string clientId)
        {
            _applications = await ApplicationService.GetSelectorByClientId(clientId);
        }

        private async Task LoadApplicationEnvironments(string applicationId)
        {
            _applicationEnvironments = await ApplicationService.GetEnvironmentsSelector(applicationId);
        }

        /// <summary>
        /// Fetches the users for the current ClientId and joins them after _agilxUsers. Distinct
        /// removes repeats by DropdownItem's own equality, and the result is sorted by Name. For
        /// example, [Ann, Bob] joined with [Bob, Cy] gives Ann, Bob, Cy when both Bob items are
        /// equal. On a new suite, the signed-in user is added to WatcherUserIds when their id is
        /// one of the options. Saved suites keep their watchers unchanged.
        /// </summary>
        private async Task LoadWatchList()
        {
            var companyAndClientUsers = await ClientService.GetClientUserSelector(TestSuiteEditModel.ClientId);

            _companyAndClientUsers = _agilxUsers.Concat(companyAndClientUsers)
                                                .Distinct()
                                                .OrderBy(m => m.Name)
                                                .ToList();
            var authState = await AuthState;

            // The user id must appear among the option values; otherwise the multiselect would
            // hold a value it cannot show.
            if (IsNew && _companyAndClientUsers.Select(m => m.Value).Contains(authState.User.GetId()))
            {
                // Creates the list when the model has none, so the Add below has a target.
                TestSuiteEditModel.WatcherUserIds ??= new List<string>();

                // Prevents a duplicate entry when the list is recomputed, for example after a
                // client change.
                if (!TestSuiteEditModel.WatcherUserIds.Contains(authState.User.GetId()))
                    TestSuiteEditModel.WatcherUserIds.Add(authState.User.GetId());
            }
        }
        #endregion Data Methods





        #region HxOffcanvas Methods


        /// <summary>
        /// Public entry point for the parent. It passes a suite id to edit, or nothing to add a new
        /// suite. If the panel has not been rendered yet, it does nothing. Data is loaded before
        /// ShowAsync so the panel opens already filled.
        /// </summary>
        public async Task AddEdit(string? id = null)
        {
            // Reset before the guard, so a save that stopped partway cannot leave the buttons
            // disabled on the next open.
            _saving = false;
            if (_addEditTestSuiteModal == null) return;

            _additionalErrors.Clear();

            await LoadData(id);

            await _addEditTestSuiteModal.ShowAsync();
        }

        #endregion HxOffcanvas Methods














        /// <summary>
        /// Asks for confirmation, then deletes by Id. Id! is safe to use because the Delete button
        /// is rendered only when Id is not blank. On success the panel closes and the parent is
        /// notified. On failure the response's AdditionalErrors are shown as they are, without
        /// being mapped to fields.
        /// </summary>
        private async Task Delete()
        {
            _additionalErrors.Clear();

            if (await MessageBox.ConfirmAsync("Delete Test Suite", $"Are you sure you want to delete test suite {TestSuiteEditModel.Name}?"))
            {
                var response = await TestSuiteService.Delete(TestSuiteEditModel.Id!);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                    await HandleCloseClick();
                else
                    _additionalErrors = response.AdditionalErrors;
            }
        }






        /// <summary>
        /// Hides the panel first, then tells the parent through ModalClosed.
        /// </summary>
        private async Task HandleCloseClick()
        {
            if (_addEditTestSuiteModal == null) return;
            await _addEditTestSuiteModal.HideAsync();
            await ModalClosed.InvokeAsync();
        }










        #region Event Handlers
        /// <summary>
        /// Project, application, environment and watchers all belong to a client, so they are
        /// cleared when the client changes. The project list is emptied and the UI re-rendered
        /// before the awaits, so the old project options disappear at once. The loads then fill the
        /// new client's projects and applications, and LoadWatchList rebuilds the watcher options;
        /// on a new suite it also re-adds the signed-in user.
        /// </summary>
        private async Task SelectedClientChanged(string arg)
        {
            TestSuiteEditModel.ClientId = arg;

            _projects = new List<DropdownItem>();

            TestSuiteEditModel.ProjectId = null;
            TestSuiteEditModel.ApplicationId = null;
            TestSuiteEditModel.ApplicationEnvironmentId = null;
            TestSuiteEditModel.WatcherUserIds = new List<string>();
            StateHasChanged();

            await LoadProjects(arg);
            await LoadApplications(arg);
            await LoadWatchList();
        }



        #region Additional Selectors


        private async Task SelectedProjectChanged(string? arg)
        {
            TestSuiteEditModel.ProjectId = arg;
        }

        /// <summary>
        /// A new application invalidates the chosen environment, so the environment is cleared and
        /// the list is reloaded for that application.
        /// </summary>
        private async Task SelectedApplicationChanged(string? arg)
        {
            TestSuiteEditModel.ApplicationId = arg;
            TestSuiteEditModel.ApplicationEnvironmentId = null;
            await LoadApplicationEnvironments(arg);
        }

        private async Task SelectedApplicationEnvironmentChanged(string? arg)
        {
            TestSuiteEditModel.ApplicationEnvironmentId = arg;
        }
        #endregion
        #endregion



        /// <summary>
        /// Records that Enter was pressed, so ShouldISubmit can tell a keyboard-driven submit from
        /// a click.
        /// </summary>
        public void PreventSubmit(KeyboardEventArgs ev)
        {
            if (ev.Key == "Enter")
            {
                entersubmit = true;
            }
        }

        /// <summary>
        /// Example: Enter pressed, then a click gives shouldsubmit false; a click with no Enter
        /// before it gives true. entersubmit is always reset, so each click is judged on its own.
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



        #region Rendering

        /// <summary>
        /// Builds the side panel by hand. The sequence numbers must stay fixed for each source
        /// position so Blazor's diffing can match elements across renders. A static backdrop and no
        /// close button mean the panel closes only through the footer buttons or HandleCloseClick.
        /// The captured reference is what AddEdit, HandleCloseClick and RenderBody check before
        /// doing anything.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxOffcanvas>(0);
            builder.AddAttribute(1, "Size", OffcanvasSize.Large);
            builder.AddAttribute(2, "OnClosed", EventCallback.Factory.Create(this, ModalClosed));
            builder.AddAttribute(3, "ShowCloseButton", false);
            builder.AddAttribute(4, "Backdrop", OffcanvasBackdrop.Static);
            builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)RenderHeader);
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)RenderBody);
            builder.AddAttribute(7, "FooterTemplate", (RenderFragment)RenderFooter);
            builder.AddComponentReferenceCapture(8, reference => _addEditTestSuiteModal = (HxOffcanvas)reference);
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder header)
        {
            header.OpenElement(0, "h5");
            header.AddAttribute(1, "class", "mb-0");
            header.AddContent(2, Title);
            header.CloseElement();
        }

        /// <summary>
        /// Skips the form until the panel reference exists. The Id lets the HxSubmit in the footer,
        /// which sits outside the form, submit this form through its FormId.
        /// </summary>
        private void RenderBody(RenderTreeBuilder body)
        {
            if (_addEditTestSuiteModal == null) return;

            body.OpenComponent<EditForm>(0);
            body.AddAttribute(1, "Id", "TestSuiteForm");
            body.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            body.AddAttribute(3, "EditContext", EditContext);
            // The EditContext argument is ignored; the form's child content is only the tab panel.
            body.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => tabs => RenderTabs(tabs)));
            body.CloseComponent();
        }

        /// <summary>
        /// ActiveTabOnly renders just the active tab's content. The tab id "details" must match
        /// _persistentTabId's starting value so that tab opens first.
        /// </summary>
        private void RenderTabs(RenderTreeBuilder tabs)
        {
            tabs.OpenComponent<HxTabPanel>(0);
            tabs.AddAttribute(1, "NavVariant", NavVariant.Underline);
            tabs.AddAttribute(2, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            tabs.AddAttribute(3, "InitialActiveTabId", _persistentTabId);
            tabs.AddAttribute(4, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, tabId => _persistentTabId = tabId));
            tabs.AddAttribute(5, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<HxTab>(0);
                panel.AddAttribute(1, "Title", "Details");
                panel.AddAttribute(2, "Id", "details");
                panel.AddAttribute(3, "Content", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<HxCard>(0);
                    tab.AddAttribute(1, "BodyTemplate", (RenderFragment)RenderDetails);
                    tab.CloseComponent();
                }));
                panel.CloseComponent();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// DataAnnotationsValidator comes first so it attaches to the form's cascaded EditContext.
        /// The empty is-invalid div makes Bootstrap show the invalid-feedback sibling after it,
        /// which lists the additional errors. Inside the loop the same sequence numbers are reused
        /// for each error, which Blazor allows inside loops.
        /// </summary>
        private void RenderDetails(RenderTreeBuilder details)
        {
            details.OpenComponent<DataAnnotationsValidator>(0);
            details.CloseComponent();

            if (_additionalErrors != null && _additionalErrors.Count > 0)
            {
                details.OpenElement(1, "div");
                details.AddMarkupContent(2, "<div class=\"is-invalid\"></div>");
                details.OpenElement(3, "div");
                details.AddAttribute(4, "class", "invalid-feedback");
                foreach (var error in _additionalErrors)
                {
                    details.OpenElement(5, "div");
                    details.AddContent(6, error);
                    details.CloseElement();
                }
                details.CloseElement();
                details.CloseElement();
            }

            details.OpenElement(7, "div");
            details.AddAttribute(8, "class", "row gy-2");

            details.OpenElement(9, "div");
            details.AddAttribute(10, "class", "col-12");
            details.OpenComponent<HxInputText>(11);
            details.AddAttribute(12, "Label", "Name");
            details.AddAttribute(13, "LabelCssClass", "small text-muted");
            details.AddAttribute(14, "ValidationMessageMode", ValidationMessageMode.Regular);
            // Each input gets Value, ValueChanged and ValueExpression. The expression tells the
            // input which model field it edits, so validation messages for that field appear next
            // to it.
            details.AddAttribute(15, "Value", TestSuiteEditModel.Name);
            details.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TestSuiteEditModel.Name = value));
            details.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => TestSuiteEditModel.Name));
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(18, "div");
            details.AddAttribute(19, "class", "col-12");
            details.AddMarkupContent(20, "<label class=\"small text-muted mb-2\">Description</label>");
            details.OpenComponent<TelerikEditor>(21);
            details.AddAttribute(22, "Height", "300px");
            details.AddAttribute(23, "EditMode", EditorEditMode.Div);
            details.AddAttribute(24, "Class", "");
            details.AddAttribute(25, "Value", TestSuiteEditModel.Description);
            details.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TestSuiteEditModel.Description = value));
            details.AddAttribute(27, "ValueExpression", (Expression<Func<string>>)(() => TestSuiteEditModel.Description));
            // The paste settings remove list markup, classes, styles, comments and attributes
            // brought in from Word-style content.
            details.AddAttribute(28, "EditorSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<EditorPasteSettings>(0);
                settings.AddAttribute(1, "ConvertMsLists", true);
                settings.AddAttribute(2, "RemoveMsClasses", true);
                settings.AddAttribute(3, "RemoveMsStyles", true);
                settings.AddAttribute(4, "RemoveHtmlComments", true);
                settings.AddAttribute(5, "RemoveAllAttributes", true);
                settings.CloseComponent();
            }));
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(29, "div");
            details.AddAttribute(30, "class", "col-md-6");
            details.OpenComponent<HxInputDate<DateTime?>>(31);
            details.AddAttribute(32, "Label", "Start Date");
            details.AddAttribute(33, "LabelCssClass", "text-muted small");
            details.AddAttribute(34, "InputCssClass", "");
            details.AddAttribute(35, "Value", TestSuiteEditModel.StartDateUtc);
            details.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => TestSuiteEditModel.StartDateUtc = value));
            details.AddAttribute(37, "ValueExpression", (Expression<Func<DateTime?>>)(() => TestSuiteEditModel.StartDateUtc));
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(38, "div");
            details.AddAttribute(39, "class", "col-md-6");
            details.OpenComponent<HxInputDate<DateTime?>>(40);
            details.AddAttribute(41, "Label", "End Date");
            details.AddAttribute(42, "LabelCssClass", "text-muted small");
            details.AddAttribute(43, "InputCssClass", "");
            details.AddAttribute(44, "Value", TestSuiteEditModel.EndDateUtc);
            details.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => TestSuiteEditModel.EndDateUtc = value));
            details.AddAttribute(46, "ValueExpression", (Expression<Func<DateTime?>>)(() => TestSuiteEditModel.EndDateUtc));
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(47, "div");
            details.AddAttribute(48, "class", "col-md-6");
            details.AddMarkupContent(49, "<label class=\"form-label text-muted small\">Client</label>");
            details.OpenComponent<TelerikDropDownList<DropdownItem, string>>(50);
            details.AddAttribute(51, "Data", _clients);
            details.AddAttribute(52, "ValueField", "Value");
            details.AddAttribute(53, "TextField", "Name");
            details.AddAttribute(54, "Filterable", true);
            details.AddAttribute(55, "Width", "100%");
            details.AddAttribute(56, "Value", TestSuiteEditModel.ClientId);
            details.AddAttribute(57, "ValueExpression", (Expression<Func<string>>)(() => TestSuiteEditModel.ClientId));
            details.AddAttribute(58, "FilterPlaceholder", "Filter Clients...");
            details.AddAttribute(59, "DefaultText", "Select...");
            // A client change goes through SelectedClientChanged instead of a plain assignment, so
            // the dependent lists and selections reset.
            details.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<string>(this, async value => await SelectedClientChanged(value)));
            details.AddAttribute(61, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(0);
                settings.AddAttribute(1, "Height", "400px");
                settings.CloseComponent();
            }));
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(62, "div");
            details.AddAttribute(63, "class", "col-md-6");
            details.OpenComponent<HxSelect<string, DropdownItem>>(64);
            details.AddAttribute(65, "Label", "Project");
            details.AddAttribute(66, "Data", _projects);
            details.AddAttribute(67, "AutoSort", false);
            details.AddAttribute(68, "Value", TestSuiteEditModel.ProjectId);
            details.AddAttribute(69, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            details.AddAttribute(70, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            details.AddAttribute(71, "ValueExpression", (Expression<Func<string>>)(() => TestSuiteEditModel.ProjectId));
            details.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<string>(this, SelectedProjectChanged));
            details.AddAttribute(73, "NullText", "Select project...");
            details.AddAttribute(74, "LabelCssClass", "text-muted small");
            details.AddAttribute(75, "InputCssClass", "");
            details.AddAttribute(76, "ValidationMessageMode", ValidationMessageMode.Regular);
            details.AddAttribute(77, "Enabled", _projects != null);
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(78, "div");
            details.AddAttribute(79, "class", "col-md-6");
            details.OpenComponent<HxSelect<string, DropdownItem>>(80);
            details.AddAttribute(81, "Label", "Application");
            details.AddAttribute(82, "Data", _applications);
            details.AddAttribute(83, "AutoSort", false);
            details.AddAttribute(84, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            details.AddAttribute(85, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            details.AddAttribute(86, "Nullable", true);
            details.AddAttribute(87, "NullText", "Select an application...");
            details.AddAttribute(88, "NullDataText", "Loading applications...");
            details.AddAttribute(89, "ValidationMessageMode", ValidationMessageMode.Regular);
            details.AddAttribute(90, "ValueExpression", (Expression<Func<string>>)(() => TestSuiteEditModel.ApplicationId));
            details.AddAttribute(91, "Value", TestSuiteEditModel.ApplicationId);
            // Routed through SelectedApplicationChanged so the environment choice and its list
            // follow the new application.
            details.AddAttribute(92, "ValueChanged", EventCallback.Factory.Create<string>(this, async value => await SelectedApplicationChanged(value)));
            details.AddAttribute(93, "LabelCssClass", "small text-muted");
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(94, "div");
            details.AddAttribute(95, "class", "col-md-6");
            details.OpenComponent<HxSelect<string, DropdownItem>>(96);
            details.AddAttribute(97, "Label", "Environment");
            details.AddAttribute(98, "Data", _applicationEnvironments);
            details.AddAttribute(99, "AutoSort", false);
            details.AddAttribute(100, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            details.AddAttribute(101, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            details.AddAttribute(102, "Nullable", true);
            details.AddAttribute(103, "NullText", "Select an application...");
            details.AddAttribute(104, "NullDataText", "Loading applications...");
            details.AddAttribute(105, "ValidationMessageMode", ValidationMessageMode.Regular);
            details.AddAttribute(106, "ValueExpression", (Expression<Func<string>>)(() => TestSuiteEditModel.ApplicationEnvironmentId));
            details.AddAttribute(107, "Value", TestSuiteEditModel.ApplicationEnvironmentId);
            details.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<string>(this, async value => await SelectedApplicationEnvironmentChanged(value)));
            details.AddAttribute(109, "LabelCssClass", "small text-muted");
            details.CloseComponent();
            details.CloseElement();

            details.OpenElement(110, "div");
            details.AddAttribute(111, "class", "col-md-12");
            details.AddMarkupContent(112, "<label class=\"text-muted small\" style=\"margin-bottom: 8px;\">Users Receiving Notifications</label>");
            details.OpenComponent<TelerikMultiSelect<DropdownItem, string>>(113);
            details.AddAttribute(114, "Data", _companyAndClientUsers);
            details.AddAttribute(115, "ValueField", "Value");
            details.AddAttribute(116, "TextField", "Name");
            details.AddAttribute(117, "Placeholder", "Select Users...");
            // The selected ids live on the model. The options come from _companyAndClientUsers, so
            // only the current client's users and _agilxUsers can be picked.
            details.AddAttribute(118, "Value", TestSuiteEditModel.WatcherUserIds);
            details.AddAttribute(119, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => TestSuiteEditModel.WatcherUserIds = value));
            details.AddAttribute(120, "ValueExpression", (Expression<Func<List<string>>>)(() => TestSuiteEditModel.WatcherUserIds));
            details.CloseComponent();
            details.CloseElement();

            details.OpenComponent<HxSwitch>(121);
            details.AddAttribute(122, "Label", "Closed");
            details.AddAttribute(123, "LabelCssClass", "small text-muted");
            details.AddAttribute(124, "Value", TestSuiteEditModel.IsClosed);
            details.AddAttribute(125, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => TestSuiteEditModel.IsClosed = value));
            details.AddAttribute(126, "ValueExpression", (Expression<Func<bool>>)(() => TestSuiteEditModel.IsClosed));
            details.CloseComponent();

            details.OpenComponent<HxSwitch>(127);
            details.AddAttribute(128, "Label", "Visible To Client");
            details.AddAttribute(129, "LabelCssClass", "small text-muted");
            details.AddAttribute(130, "Value", TestSuiteEditModel.IsVisibleToClient);
            details.AddAttribute(131, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => TestSuiteEditModel.IsVisibleToClient = value));
            details.AddAttribute(132, "ValueExpression", (Expression<Func<bool>>)(() => TestSuiteEditModel.IsVisibleToClient));
            details.CloseComponent();

            details.CloseElement();
        }

        /// <summary>
        /// Delete and Clone appear only for a saved suite, that is, when Id is not blank. On the
        /// right, Save &amp; continue is a submit tied to the form by FormId: it runs OnValidSubmit
        /// through the EditForm, and its OnClick calls ShouldISubmit. Save calls SaveAndClose
        /// directly.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder footer)
        {
            footer.OpenElement(0, "div");
            footer.AddAttribute(1, "class", "w-100");

            if (!string.IsNullOrWhiteSpace(TestSuiteEditModel.Id))
            {
                footer.OpenElement(2, "div");
                footer.AddAttribute(3, "style", "float: left;");

                footer.OpenComponent<HxButton>(4);
                footer.AddAttribute(5, "Text", "Delete");
                footer.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await Delete()));
                footer.AddAttribute(7, "Color", ThemeColor.Danger);
                footer.AddAttribute(8, "Outline", true);
                footer.CloseComponent();

                footer.OpenComponent<HxButton>(9);
                footer.AddAttribute(10, "Color", ThemeColor.Warning);
                footer.AddAttribute(11, "Outline", false);
                footer.AddAttribute(12, "Enabled", !_saving);
                footer.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Clone));
                footer.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Clone")));
                footer.CloseComponent();

                footer.CloseElement();
            }

            footer.OpenElement(15, "div");
            footer.AddAttribute(16, "style", "float: right;");

            footer.OpenComponent<HxButton>(17);
            footer.AddAttribute(18, "CssClass", "me-1");
            footer.AddAttribute(19, "Color", ThemeColor.Secondary);
            // A new suite offers Cancel and a saved one offers Close; both hide the panel without
            // saving.
            footer.AddAttribute(20, "Text", IsNew ? "Cancel" : "Close");
            footer.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCloseClick));
            footer.CloseComponent();

            footer.OpenComponent<HxSubmit>(22);
            footer.AddAttribute(23, "FormId", "TestSuiteForm");
            footer.AddAttribute(24, "Color", ThemeColor.Primary);
            footer.AddAttribute(25, "Outline", true);
            footer.AddAttribute(26, "Enabled", !_saving);
            footer.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShouldISubmit));
            footer.AddAttribute(28, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save & continue")));
            footer.CloseComponent();

            footer.OpenComponent<HxButton>(29);
            footer.AddAttribute(30, "Color", ThemeColor.Primary);
            footer.AddAttribute(31, "Text", "Save");
            footer.AddAttribute(32, "Enabled", !_saving);
            footer.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndClose));
            footer.CloseComponent();

            footer.CloseElement();
            footer.CloseElement();
        }

        #endregion Rendering



        /// <summary>
        /// Used on this component to select interactive WebAssembly rendering; passing false turns
        /// prerendering off.
        /// </summary>
        private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
