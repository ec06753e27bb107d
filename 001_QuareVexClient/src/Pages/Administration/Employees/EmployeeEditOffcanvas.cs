/*
 * Provides a slide-out panel for adding or editing one employee, with a Details tab for the
 * employee's fields and a Sick Days tab that records sick days for that employee. A host component
 * holds a reference to this panel and calls AddEditAsync. That call shows the panel, loads the
 * employee and three lookup lists in parallel, and builds an EditContext whose field-change hook
 * sets a dirty flag. Saving posts the employee through Create or Update depending on IsNew, and
 * closing asks for confirmation while that flag is set. The sick-day section has its own form
 * model and its own grid, and the grid pulls rows through its OnRead callback. The whole tree is
 * built by hand with RenderTreeBuilder inside an AuthorizeView, which sends users without the view
 * permission to the root URL.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Extensions;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Employees;
using QuareVex.Shared.Models.EmployeeSickDays;
using QuareVex.Shared.Models.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using Telerik.Blazor.Components;
using QuareVex.Client.Services.Api.Pto;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Pages.Administration.Employees
{
    /// <summary>
    /// Whole-component authorization uses the "Company User" policy. The AuthorizeView in
    /// BuildRenderTree adds a separate permission check on top of it.
    /// </summary>
    [Authorize(Policy = "Company User")]
    [EmployeeEditOffcanvas.WebAssemblyRenderModeAttribute]
    public class EmployeeEditOffcanvas : ComponentBase
    {
        /// <summary>
        /// Captured by the reference capture in RenderOffcanvas. It stays null until the authorized
        /// branch has rendered, and AddEditAsync, SaveAndClose and HandleCloseClick all dereference
        /// it with !, so they need that render to have happened first.
        /// </summary>
        private HxOffcanvas? _editOffcanvas;
        /// <summary>
        /// Set back to null by AddEditAsync so RenderBody shows the loader until LoadEmployee
        /// supplies a fresh instance.
        /// </summary>
        private EmployeeEditViewModel _employeeModel = null!;
        /// <summary>
        /// Feeds the State dropdown. Each State's Name serves as both its display text and its
        /// stored value.
        /// </summary>
        private List<State> _states = new();
        /// <summary>
        /// Items for the App User dropdown. Each item's Name is displayed and its Value is written
        /// to the model's AppUserId.
        /// </summary>
        private IEnumerable<DropdownItem> _appUsers = new List<DropdownItem>();
        /// <summary>
        /// Passed to the tab panel as InitialActiveTabId. The code shown never reassigns it, so the
        /// Details tab is the initial tab.
        /// </summary>
        private string _persistentTabId = "details";

        /// <summary>
        /// Captured when the Google Drive modal renders. Both ShowGoogleFolderModal and
        /// HideGoogleFolderModal call through it.
        /// </summary>
        private EmployeeGoogleDriveModal? _googleDriveModal;
        /// <summary>
        /// Model bound to the sick-day form. It is swapped for a new instance, not cleared, after a
        /// save, a cancel or an edit load, and the EditForm rebinds to the new model.
        /// </summary>
        private EmployeeSickDayEditModel _sickDayModel = new();
        /// <summary>
        /// Captured grid reference. Rebind makes the grid call ReadItems again after a sick day is
        /// saved or deleted.
        /// </summary>
        private TelerikGrid<EmployeeSickDayGridViewModel>? _grid;
        private IEnumerable<DropdownItem>? _employees;
        /// <summary>
        /// True when the panel was opened without an employee id. It flips to false after a
        /// successful create and selects Create or Update, the title, and the Cancel or Close
        /// footer wording.
        /// </summary>
        private bool IsNew;
        /// <summary>
        /// Set by any field change in the employee EditContext. It is cleared when the panel opens
        /// and after a successful save, and HandleCloseClick uses it to decide whether to ask
        /// before discarding.
        /// </summary>
        private bool _formIsDirty;
        /// <summary>
        /// True only while OnValidSubmit awaits the request. Meanwhile it disables the "Save &amp;
        /// continue" button.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Outcome of the most recent OnValidSubmit. SaveAndClose reads it to decide whether to
        /// close the panel.
        /// </summary>
        private bool _saveSucceeded;

        private string Title => IsNew ? "Add Employee" : "Edit Employee";

        /// <summary>
        /// Rebuilt on every load. RenderBody compares its Model with _employeeModel to tell whether
        /// the form is ready to render.
        /// </summary>
        private EditContext? EditContext { get; set; }

        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; } = null!;

        [Inject]
        protected IJSRuntime JSRuntime { get; set; } = null!;

        [Inject]
        private PtoService PtoService { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private UserService UserService { get; set; } = null!;

        [Inject]
        private UtilitiesService UtilitiesService { get; set; } = null!;

        [Inject]
        private EmployeeService EmployeeService { get; set; } = null!;

        [Inject]
        private IHxMessengerService MessengerService { get; set; } = null!;

        [Parameter]
        public EventCallback OffcanvasClosed { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; } = null!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = null!;


        /// <summary>
        /// Entry point for the host. With no id the panel opens on a blank active employee; with an
        /// id it loads that employee. The panel is shown before loading, so it appears straight
        /// away with a loader while the data arrives.
        /// </summary>
        public async Task AddEditAsync(string? employeeId = null)
        {
            // A null model fails RenderBody's readiness check, so the previous employee's form is
            // never shown while the new one loads.
            _employeeModel = null!;
            // Clears the dirty flag left over from the previous use of the panel.
            _formIsDirty = false;

            await _editOffcanvas!.ShowAsync();
            await LoadDataAsync(employeeId);
        }

        /// <summary>
        /// Loads everything the form needs and then swaps the loader for the form. If any of the
        /// four loads throws, awaiting WhenAll rethrows and the steps below are skipped, which
        /// leaves the loader in place.
        /// </summary>
        protected async Task LoadDataAsync(string? employeeId = null)
        {
            // The four loads run concurrently. Each one writes only its own field, so their
            // completion order does not matter.
            await Task.WhenAll(LoadEmployee(employeeId), LoadAppUsers(), LoadEmployees(), LoadStates());

            // IsNew depends only on whether an id was passed. When an id is passed but the lookup
            // returns null, the blank model that LoadEmployee substitutes still gets IsNew false,
            // so saving it takes the Update branch.
            IsNew = employeeId == null;
            if (_employeeModel is not null)
            {
                // Links the sick-day form to this employee. For a new employee the Id is still
                // null here, and the Sick Days tab stays disabled until a save assigns one.
                _sickDayModel = new() { CompanyEmployeeId = _employeeModel.Id };
            }

            // A new EditContext per load gives the fresh model clean validation state. Only this
            // context carries the dirty-flag handler attached below.
            EditContext = new EditContext(_employeeModel);
            EditContext.OnFieldChanged += EditContext_OnFieldChanged;
            // Requests a render so RenderBody sees the model and context match and replaces the
            // loader with the form.
            StateHasChanged();
        }

        private async Task LoadStates()
        {
            _states = await UtilitiesService.GetStates();
        }

        private async Task LoadAppUsers()
        {
            _appUsers = await UserService.GetObnoliaSelector();
        }
        private async Task LoadEmployees()
        {
            _employees = await EmployeeService.GetSelector();
        }

        /// <summary>
        /// Three outcomes: an id that is found yields the server's model, an id that is not found
        /// yields a new active model, and no id also yields a new active model. await binds tighter
        /// than ??, so the null check applies to the awaited result.
        /// </summary>
        private async Task LoadEmployee(string? employeeId)
        {
            _employeeModel = employeeId != null
                ? await EmployeeService.GetEmployeeById(employeeId) ?? new EmployeeEditViewModel { IsActive = true }
                : new EmployeeEditViewModel() { IsActive = true };
        }

        private async Task ActiveTabChanged(string selectedTabId)
        {
        }

        /// <summary>
        /// Any edit counts, even one that is later undone. Typing a character and deleting it still
        /// marks the form dirty.
        /// </summary>
        private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            _formIsDirty = true;
        }

        /// <summary>
        /// Runs in two ways: through the EditForm's OnValidSubmit when "Save &amp; continue"
        /// submits editForm, and directly from SaveAndClose after that method validates. Only
        /// status 200 counts as success, so any other code, including other 2xx codes, shows the
        /// generic error and leaves the form dirty.
        /// </summary>
        private async Task OnValidSubmit()
        {
            _saving = true;

            HttpResponseMessage response;
            if (IsNew)
            {
                response = await EmployeeService.Create(_employeeModel);
            }
            else
            {
                response = await EmployeeService.Update(_employeeModel);
            }

            // Stored so SaveAndClose can tell whether to close once this method returns.
            _saveSucceeded = response.StatusCode == HttpStatusCode.OK;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation(IsNew ? "Employee created successfully." : "Employee updated successfully.");

                // After a successful create, later saves in the same session go through Update with
                // the created employee's id, and the title and footer change to the edit wording.
                if (IsNew)
                {
                    // Only the Id is taken from the response body. All other fields keep what the
                    // user typed, and a body that deserializes to null leaves Id null.
                    _employeeModel.Id = (await response.Content.ReadFromJsonAsync<EmployeeEditViewModel>())?.Id;
                }
                _formIsDirty = false;
                // Clearing IsNew after a create also switches the footer from Cancel to Close and
                // re-enables the Sick Days tab once Id is set.
                IsNew = false;
            }
            else
            {
                MessengerService.AddError("An error has occurred. Please try again.");
            }

            _saving = false;
        }

        /// <summary>
        /// Handler for the footer's Cancel or Close button. An unchanged form closes at once. A
        /// dirty form closes only on an explicit Yes, and No leaves the panel open with the edits
        /// intact.
        /// </summary>
        private async Task HandleCloseClick()
        {
            if (_formIsDirty)
            {
                var result = await MessageBox.ShowAsync("Employee has changed", "You have made unsaved changes to this Employee. Are you sure you wish to discard the changes?", MessageBoxButtons.YesNo);

                if (result == MessageBoxButtons.Yes)
                {
                    // Hides the panel before notifying the host. SaveAndClose uses the opposite
                    // order.
                    await _editOffcanvas!.HideAsync();
                    await OffcanvasClosed.InvokeAsync();
                }
            }
            else
            {
                await _editOffcanvas!.HideAsync();
                await OffcanvasClosed.InvokeAsync();
            }
        }

        /// <summary>
        /// Drops any half-entered or loaded sick day by replacing the model. The new model keeps
        /// the current employee's Id, so the next save still belongs to this employee.
        /// </summary>
        private async Task CancelSickDayEdit()
        {
            _sickDayModel = new EmployeeSickDayEditModel { CompanyEmployeeId = _employeeModel.Id };
        }

        /// <summary>
        /// Handler for the plain Save button. That button is not a submit button, so this method
        /// runs validation itself. Invalid input shows messages and keeps the panel open, a failed
        /// request also keeps it open, and only a successful save notifies the host and hides the
        /// panel.
        /// </summary>
        private async Task SaveAndClose()
        {
            // EditContext is null until the first load completes, so a click before then does
            // nothing.
            if (EditContext == null) return;

            if (EditContext.Validate())
            {
                await OnValidSubmit();
                if (!_saveSucceeded)
                    return;
                await OffcanvasClosed.InvokeAsync();
                await _editOffcanvas!.HideAsync();
            }
        }

        private async Task ShowGoogleFolderModal()
        {
            await _googleDriveModal!.Show();
        }

        /// <summary>
        /// Runs both when the modal assigns a folder and when it is closed. A null id, as in the
        /// close case, keeps the current folder id. The assignment bypasses the EditContext, so it
        /// does not set the dirty flag.
        /// </summary>
        private async Task HideGoogleFolderModal(string? folderId = null)
        {
            if (folderId != null)
            {
                _employeeModel.GoogleDriveFolderId = folderId;
            }

            await _googleDriveModal!.Hide();
        }

        /// <summary>
        /// Builds the folder URL from the id and opens it in a new browser tab through window.open
        /// with the "_blank" target. The eye button that calls this is disabled while the id is
        /// empty.
        /// </summary>
        private async void OpenGoogleDriveInNewTab(string googleDriveId)
        {
            string googleDrivePath = $"https://drive.google.com/drive/u/1/folders/{googleDriveId}";

            await JSRuntime.InvokeVoidAsync("open", googleDrivePath, "_blank");
        }

        /// <summary>
        /// Runs on the sick-day form's valid submit. A model without an Id is created, and one with
        /// an Id, such as a model loaded by EditSickDay, is updated. Success resets the form and
        /// refreshes the grid. Any status other than 200 shows one generic error.
        /// </summary>
        private async Task SaveSickDay()
        {
            if (_sickDayModel == null) return;

            // Captured before the request because the model is replaced on success, which would
            // otherwise lose whether this save was a create or an update.
            var isNewSickDay = _sickDayModel.Id == null;
            HttpResponseMessage? response = null;
            if (_sickDayModel.Id == null)
            {
                response = await PtoService.CreateEmployeeSickDay(_sickDayModel);
            }
            else
            {
                response = await PtoService.UpdateEmployeeSickDay(_sickDayModel);
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // A fresh model for this employee empties the sick-day form for the next entry.
                _sickDayModel = new EmployeeSickDayEditModel { CompanyEmployeeId = _employeeModel.Id };
                // Re-runs ReadItems so the grid shows the saved row.
                _grid!.Rebind();

                MessengerService.AddInformation(isNewSickDay ? "Sick day added successfully" : "Sick day updated successfully");
            }
            else
            {
                MessengerService.AddError("Error saving sick day");
            }
        }

        /// <summary>
        /// Grid OnRead handler. It passes the grid's own sorting and filter request, limits the
        /// query to the current employee, and fixes the other filters: no search text, no date and
        /// no inactive rows.
        /// </summary>
        private async Task ReadItems(GridReadEventArgs args)
        {
            var filter = new EmployeeSickDayGridFilterModel
            {
                SearchText = null,
                DataSourceRequest = args.Request,
                ShowInactive = false,
                DateOfSickDay = null,
                CompanyEmployeeId = _employeeModel.Id
            };

            var result = await PtoService.GetEmployeeSickDayGridModels(filter);

            // Places the returned rows and totals into args, which is how the grid receives its
            // data.
            result.ToTelerikDataClientResult(args);
        }

        /// <summary>
        /// Replaces the form model with the stored sick day. Because the model instance changes,
        /// the sick-day EditForm rebinds and shows the loaded values.
        /// </summary>
        private async Task EditSickDay(string sickDayId)
        {
            _sickDayModel = await PtoService.GetEmployeeSickDayEditModelById(sickDayId);
        }

        /// <summary>
        /// Deletes a sick day only after confirmation. On success the grid refreshes. On failure
        /// the body is read as a map from field to messages and each message is shown as its own
        /// error.
        /// </summary>
        private async Task DeleteSickDay(string sickDayId)
        {
            var result = await MessageBox.ShowAsync("Delete Sick Day", "Are you sure you want to delete this sick day?", MessageBoxButtons.YesNo);

            // Only an explicit Yes deletes. No, or closing the box, keeps the sick day.
            if (result != MessageBoxButtons.Yes)
            {
                return;
            }

            var response = await PtoService.DeleteEmployeeSickDay(sickDayId);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Sick day deleted successfully");
                _grid!.Rebind();
            }
            else
            {
                // Example: a body of {"Date":["Cannot delete"]} produces one error notice, "Cannot
                // delete". A body that is not this shape lands in the catch and shows the single
                // generic error.
                Dictionary<string, List<string>>? validationErrors = null;
                try
                {
                    validationErrors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                }
                catch (Exception)
                {
                    MessengerService.AddError("Unable to delete sick day");
                }
                if (validationErrors != null)
                {
                    foreach (var error in validationErrors)
                    {
                        foreach (var errorMessage in error.Value)
                        {
                            MessengerService.AddError(errorMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outer tree: a Telerik layout wraps an AuthorizeView on the ViewEmployees permission.
        /// Authorized users get the panel from RenderOffcanvas, and everyone else gets a RedirectTo
        /// pointing at the root URL. The jump in sequence numbers from 5 to 414 leaves 6 to 413 to
        /// the fragments rendered inside the Authorized branch.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                // Adds a style rule that sets the font of rich-editor content inside elements with
                // the ClientEditOffcanvas class.
                layoutBuilder.AddMarkupContent(2, "<style>\r\n        .ClientEditOffcanvas div.k-editor-content div.k-content {\r\n            font-family: 'Figtree', sans-serif !important;\r\n        }\r\n    </style>\r\n    ");
                layoutBuilder.OpenComponent<AuthorizeView>(3);
                layoutBuilder.AddAttribute(4, "Policy", "Permissions.HumanResources.ViewEmployees");
                layoutBuilder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder => RenderOffcanvas(authorizedBuilder, authContext)));
                layoutBuilder.AddAttribute(414, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
                {
                    notAuthorizedBuilder.OpenComponent<RedirectTo>(415);
                    notAuthorizedBuilder.AddAttribute(416, "Url", "/");
                    notAuthorizedBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the panel and the Google Drive modal as siblings. A static backdrop means a
        /// click outside does not dismiss the panel, and with the header close button hidden, the
        /// footer's Cancel or Close button, which runs the dirty check, is the close control this
        /// code renders.
        /// </summary>
        private void RenderOffcanvas(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<HxOffcanvas>(6);
            builder.AddAttribute(7, "Size", (OffcanvasSize?)OffcanvasSize.Large);
            builder.AddAttribute(8, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
            builder.AddAttribute(9, "ShowCloseButton", (bool?)false);
            builder.AddAttribute(10, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(11, "h5");
                headerBuilder.AddAttribute(12, "class", "mb-0");
                headerBuilder.AddContent(13, Title);
                headerBuilder.CloseElement();
            }));
            // The body is a lambda rather than a method group because it must forward authContext
            // for the Sick Days permission check.
            builder.AddAttribute(14, "BodyTemplate", (RenderFragment)(bodyBuilder => RenderBody(bodyBuilder, authContext)));
            builder.AddAttribute(382, "FooterTemplate", (RenderFragment)RenderFooter);
            builder.AddComponentReferenceCapture(407, component => _editOffcanvas = (HxOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<EmployeeGoogleDriveModal>(409);
            // Passes the current employee's Id, which is null for an unsaved employee.
            builder.AddAttribute(410, "EmployeeId", _employeeModel?.Id);
            builder.AddAttribute(411, "OnFolderAssigned", EventCallback.Factory.Create<string>(this, folderId => HideGoogleFolderModal(folderId)));
            builder.AddAttribute(412, "OnCloseClicked", EventCallback.Factory.Create(this, () => HideGoogleFolderModal(null)));
            builder.AddComponentReferenceCapture(413, component => _googleDriveModal = (EmployeeGoogleDriveModal)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Chooses between the form and a loader on every render. The form renders only once
        /// AddEditAsync's load has finished.
        /// </summary>
        private void RenderBody(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            // Until the model is loaded and its EditContext built, a loader is rendered in place of the form.
            if (_employeeModel is not null && EditContext?.Model == _employeeModel)
            {
                builder.OpenComponent<EditForm>(15);
                // The footer buttons sit outside this form, so the footer's submit button targets
                // the form through this id.
                builder.AddAttribute(16, "id", "editForm");
                // Passing the prepared EditContext instead of a Model makes the form use the
                // context that carries the dirty-flag handler.
                builder.AddAttribute(17, "EditContext", EditContext);
                builder.AddAttribute(18, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                builder.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(employeeEditContext => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(20);
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<HxTabPanel>(22);
                    formBuilder.AddAttribute(23, "NavVariant", NavVariant.Underline);
                    // Only the active tab's content is rendered. The Sick Days grid and form
                    // therefore exist only while that tab is selected.
                    formBuilder.AddAttribute(24, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
                    formBuilder.AddAttribute(25, "InitialActiveTabId", _persistentTabId);
                    formBuilder.AddAttribute(26, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, ActiveTabChanged));
                    formBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(tabsBuilder =>
                    {
                        tabsBuilder.OpenComponent<HxTab>(28);
                        tabsBuilder.AddAttribute(29, "Title", "Details");
                        tabsBuilder.AddAttribute(30, "Id", "details");
                        tabsBuilder.AddAttribute(31, "ContentCssClass", "sc-tab");
                        tabsBuilder.AddAttribute(32, "Content", (RenderFragment)RenderDetailsTab);
                        tabsBuilder.CloseComponent();

                        tabsBuilder.OpenComponent<HxTab>(257);
                        tabsBuilder.AddAttribute(258, "Title", "Sick Days");
                        tabsBuilder.AddAttribute(259, "Id", "sickdays");
                        tabsBuilder.AddAttribute(260, "ContentCssClass", "sc-tab");
                        // The Sick Days tab is enabled only when the employee already has an Id,
                        // meaning it has been saved, and the user holds the ViewSickDays
                        // permission. A new employee needs a successful "Save & continue" before
                        // sick days can be added.
                        tabsBuilder.AddAttribute(261, "Enabled", (bool?)(_employeeModel.Id != null && authContext.User.HasPermission("Permissions.HumanResources.ViewSickDays")));
                        tabsBuilder.AddAttribute(262, "Content", (RenderFragment)RenderSickDaysTab);
                        tabsBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<TelerikLoaderContainer>(380);
            builder.AddAttribute(381, "Text", "Loading...");
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the Information card and the Address card, followed by the Active switch
        /// floated right.
        /// </summary>
        private void RenderDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxCard>(33);
            builder.AddAttribute(34, "CssClass", "");
            builder.AddAttribute(35, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddMarkupContent(36, "Information")));
            builder.AddAttribute(37, "BodyTemplate", (RenderFragment)RenderInformationFields);
            builder.CloseComponent();

            builder.OpenComponent<HxCard>(184);
            builder.AddAttribute(185, "CssClass", "");
            builder.AddAttribute(186, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddMarkupContent(187, "Address")));
            builder.AddAttribute(188, "BodyTemplate", (RenderFragment)RenderAddressFields);
            builder.CloseComponent();

            builder.OpenElement(243, "div");
            builder.AddAttribute(244, "class", "col-md-12");
            builder.OpenElement(245, "div");
            builder.AddAttribute(246, "class", "mt-2 me-1");
            builder.AddAttribute(247, "style", "float: right;");
            builder.OpenComponent<HxSwitch>(248);
            builder.AddAttribute(249, "Text", "Active");
            builder.AddAttribute(250, "LabelCssClass", "small text-muted");
            builder.AddAttribute(251, "TextCssClass", "small text-muted");
            builder.AddAttribute(252, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            // For new employees the switch starts on, because LoadEmployee creates new models with
            // IsActive true.
            builder.AddAttribute(253, "Value", _employeeModel.IsActive);
            builder.AddAttribute(254, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _employeeModel.IsActive = value));
            builder.AddAttribute(255, "ValueExpression", (Expression<Func<bool>>)(() => _employeeModel.IsActive));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the main employee fields in one Bootstrap row. Text fields go through
        /// AddEmployeeTextInput with base sequence numbers spaced at least nine apart to match the
        /// helper's range.
        /// </summary>
        private void RenderInformationFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "row gy-2");

            // The base 40 occupies sequences 40 to 48, so the next field can start at 50.
            AddEmployeeTextInput(builder, 40, "col-md-4", "First Name", _employeeModel.FirstName, value => _employeeModel.FirstName = value, () => _employeeModel.FirstName, true);
            AddEmployeeTextInput(builder, 50, "col-md-4", "Middle", _employeeModel.MiddleName, value => _employeeModel.MiddleName = value, () => _employeeModel.MiddleName, true);
            AddEmployeeTextInput(builder, 60, "col-md-4", "Last Name", _employeeModel.LastName, value => _employeeModel.LastName = value, () => _employeeModel.LastName, true);
            AddEmployeeTextInput(builder, 70, "col-md-9", "Email", _employeeModel.Email, value => _employeeModel.Email = value, () => _employeeModel.Email, true);

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "col-md-3");
            builder.OpenComponent<HxInputNumber<decimal?>>(82);
            // Zero decimals limits Cost Per Sprint to whole numbers, even though the bound type is
            // decimal?.
            builder.AddAttribute(83, "Decimals", (int?)0);
            builder.AddAttribute(84, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddAttribute(85, "Label", "Cost Per Sprint");
            builder.AddAttribute(86, "LabelCssClass", "small text-muted");
            builder.AddAttribute(87, "Value", _employeeModel.CostPerSprint);
            builder.AddAttribute(88, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _employeeModel.CostPerSprint = value));
            builder.AddAttribute(89, "ValueExpression", (Expression<Func<decimal?>>)(() => _employeeModel.CostPerSprint));
            builder.CloseComponent();
            builder.CloseElement();

            // The base 91 takes 91 to 99, which stays clear of the date input's own numbers
            // starting at 101.
            AddEmployeeTextInput(builder, 91, "col-md-4", "Phone", _employeeModel.Phone, value => _employeeModel.Phone = value, () => _employeeModel.Phone, true);

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "col-md-4");
            builder.OpenComponent<HxInputDate<DateTime?>>(103);
            builder.AddAttribute(104, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddAttribute(105, "Label", "D.O.B");
            builder.AddAttribute(106, "LabelCssClass", "small text-muted");
            builder.AddAttribute(107, "Value", _employeeModel.DateOfBirth);
            builder.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _employeeModel.DateOfBirth = value));
            builder.AddAttribute(109, "ValueExpression", (Expression<Func<DateTime?>>)(() => _employeeModel.DateOfBirth));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "col-md-4");
            builder.OpenComponent<HxInputDate<DateTime?>>(113);
            builder.AddAttribute(114, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddAttribute(115, "Label", "Hire Date");
            builder.AddAttribute(116, "LabelCssClass", "small text-muted");
            builder.AddAttribute(117, "Value", _employeeModel.DateHired);
            builder.AddAttribute(118, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _employeeModel.DateHired = value));
            builder.AddAttribute(119, "ValueExpression", (Expression<Func<DateTime?>>)(() => _employeeModel.DateHired));
            builder.CloseComponent();
            builder.CloseElement();

            AddEmployeeTextInput(builder, 121, "col-md-4", "Position", _employeeModel.Title, value => _employeeModel.Title = value, () => _employeeModel.Title, true);

            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "col-md-4");
            // Stores the selected item's Value in AppUserId. With Nullable on, the "Select..."
            // entry maps to null, and AutoSort off keeps the order the service returned.
            builder.OpenComponent<HxSelect<string, DropdownItem>>(133);
            builder.AddAttribute(134, "Label", "App User");
            builder.AddAttribute(135, "Data", _appUsers);
            builder.AddAttribute(136, "AutoSort", false);
            builder.AddAttribute(137, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddAttribute(138, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddAttribute(139, "Nullable", (bool?)true);
            builder.AddAttribute(140, "NullText", "Select...");
            builder.AddAttribute(141, "NullDataText", "Loading users...");
            builder.AddAttribute(142, "LabelCssClass", "small text-muted");
            builder.AddAttribute(143, "Value", _employeeModel.AppUserId);
            builder.AddAttribute(144, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _employeeModel.AppUserId = value));
            builder.AddAttribute(145, "ValueExpression", (Expression<Func<string>>)(() => _employeeModel.AppUserId));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(147, "div");
            builder.AddAttribute(148, "class", "col-md-4");
            builder.OpenComponent<HxInputNumber<int?>>(149);
            builder.AddAttribute(150, "Decimals", (int?)0);
            builder.AddAttribute(151, "Label", "Sick Days / Year");
            builder.AddAttribute(152, "LabelCssClass", "small text-muted");
            builder.AddAttribute(153, "Value", _employeeModel.PaidSickDaysPerYear);
            builder.AddAttribute(154, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => _employeeModel.PaidSickDaysPerYear = value));
            builder.AddAttribute(155, "ValueExpression", (Expression<Func<int?>>)(() => _employeeModel.PaidSickDaysPerYear));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "col-md");
            builder.OpenComponent<HxInputText>(159);
            builder.AddAttribute(160, "Label", "Google Drive Folder Id");
            // The folder id cannot be typed in. It changes only through the modal, which
            // HideGoogleFolderModal applies.
            builder.AddAttribute(161, "Enabled", (bool?)false);
            builder.AddAttribute(162, "LabelCssClass", "small text-muted");
            builder.AddAttribute(163, "Value", _employeeModel.GoogleDriveFolderId);
            builder.AddAttribute(164, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _employeeModel.GoogleDriveFolderId = value));
            builder.AddAttribute(165, "ValueExpression", (Expression<Func<string>>)(() => _employeeModel.GoogleDriveFolderId));
            builder.AddAttribute(166, "InputGroupEndTemplate", (RenderFragment)(groupBuilder =>
            {
                groupBuilder.OpenComponent<HxTooltip>(167);
                groupBuilder.AddAttribute(168, "Text", "Update Drive Folder Id");
                groupBuilder.AddAttribute(169, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxButton>(170);
                    tooltipBuilder.AddAttribute(171, "Icon", BootstrapIcon.Gear);
                    tooltipBuilder.AddAttribute(172, "Color", (ThemeColor?)ThemeColor.Secondary);
                    tooltipBuilder.AddAttribute(173, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowGoogleFolderModal));
                    tooltipBuilder.CloseComponent();
                }));
                groupBuilder.CloseComponent();

                groupBuilder.OpenComponent<HxTooltip>(175);
                // The tooltip explains why the eye button below is disabled when no folder id is
                // set.
                groupBuilder.AddAttribute(176, "Text", string.IsNullOrEmpty(_employeeModel.GoogleDriveFolderId) ? "No folder selected" : "Open folder in new tab");
                groupBuilder.AddAttribute(177, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxButton>(178);
                    // Disabled for null or empty ids, so OpenGoogleDriveInNewTab is only reachable
                    // with a non-empty folder id.
                    tooltipBuilder.AddAttribute(179, "Enabled", (bool?)!string.IsNullOrEmpty(_employeeModel.GoogleDriveFolderId));
                    tooltipBuilder.AddAttribute(180, "Icon", BootstrapIcon.Eye);
                    tooltipBuilder.AddAttribute(181, "Color", (ThemeColor?)ThemeColor.Secondary);
                    tooltipBuilder.AddAttribute(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGoogleDriveInNewTab(_employeeModel.GoogleDriveFolderId)));
                    tooltipBuilder.CloseComponent();
                }));
                groupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the postal address fields. The Address, Address (cont), City and Zip fields show
        /// validation messages in the helper's default mode rather than Regular.
        /// </summary>
        private void RenderAddressFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(189, "div");
            builder.AddAttribute(190, "class", "row gy-2");

            AddEmployeeTextInput(builder, 191, "col-md-12", "Address", _employeeModel.Address, value => _employeeModel.Address = value, () => _employeeModel.Address, false);
            AddEmployeeTextInput(builder, 200, "col-md-12", "Address (cont)", _employeeModel.Address2, value => _employeeModel.Address2 = value, () => _employeeModel.Address2, false);
            AddEmployeeTextInput(builder, 209, "col-md-4", "City", _employeeModel.City, value => _employeeModel.City = value, () => _employeeModel.City, false);

            builder.OpenElement(218, "div");
            builder.AddAttribute(219, "class", "col-md-4");
            builder.OpenComponent<HxSelect<string, State>>(220);
            builder.AddAttribute(221, "Label", "State");
            builder.AddAttribute(222, "Data", (IEnumerable<State>)_states);
            builder.AddAttribute(223, "AutoSort", false);
            builder.AddAttribute(224, "TextSelector", (Func<State, string>)(p => p.Name));
            // Both selectors return Name, so the employee's State holds the full state name shown
            // in the list.
            builder.AddAttribute(225, "ValueSelector", (Func<State, string>)(p => p.Name));
            builder.AddAttribute(226, "Nullable", (bool?)true);
            builder.AddAttribute(227, "NullText", "Select a state...");
            builder.AddAttribute(228, "NullDataText", "Loading states...");
            builder.AddAttribute(229, "LabelCssClass", "small text-muted");
            builder.AddAttribute(230, "Value", _employeeModel.State);
            builder.AddAttribute(231, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _employeeModel.State = value));
            builder.AddAttribute(232, "ValueExpression", (Expression<Func<string>>)(() => _employeeModel.State));
            builder.CloseComponent();
            builder.CloseElement();

            // The base 236 occupies 236 to 244. That overlaps numbers in RenderDetailsTab, but
            // this runs in its own builder as the card's BodyTemplate.
            AddEmployeeTextInput(builder, 236, "col-md-4", "Zip", _employeeModel.Zip, value => _employeeModel.Zip = value, () => _employeeModel.Zip, false);

            builder.CloseElement();
        }

        /// <summary>
        /// Emits one labelled text input inside a column div. It consumes sequence numbers from
        /// sequence up to sequence + 8. When regularValidationMessage is false, sequence + 3 is
        /// skipped and the input keeps its default message mode. The setter and the expression let
        /// two-way binding and field validation work against the employee model.
        /// </summary>
        private void AddEmployeeTextInput(RenderTreeBuilder builder, int sequence, string columnCssClass, string label, string? value, Action<string?> setValue, Expression<Func<string?>> valueExpression, bool regularValidationMessage)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", columnCssClass);
            builder.OpenComponent<HxInputText>(sequence + 2);
            if (regularValidationMessage)
            {
                builder.AddAttribute(sequence + 3, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            }
            builder.AddAttribute(sequence + 4, "Label", label);
            builder.AddAttribute(sequence + 5, "LabelCssClass", "small text-muted");
            builder.AddAttribute(sequence + 6, "Value", value);
            builder.AddAttribute(sequence + 7, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
            builder.AddAttribute(sequence + 8, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the sick-day entry form above the grid of this employee's sick days. The form
        /// and the grid share no state beyond the employee Id, and Rebind links them after saves
        /// and deletes.
        /// </summary>
        private void RenderSickDaysTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(263, "div");
            builder.AddAttribute(264, "class", "row mb-4");
            builder.OpenElement(265, "div");
            builder.AddAttribute(266, "class", "col-md");
            builder.OpenComponent<HxCard>(267);
            builder.AddAttribute(268, "BodyTemplate", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<EditForm>(269);
                // Binding by Model lets the EditForm build its own context. Replacing
                // _sickDayModel resets the form and its validation.
                cardBuilder.AddAttribute(270, "Model", _sickDayModel);
                cardBuilder.AddAttribute(271, "Id", "sickdayform");
                cardBuilder.AddAttribute(272, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveSickDay));
                // The form's context argument is not used. The fields bind straight to
                // _sickDayModel.
                cardBuilder.AddAttribute(273, "ChildContent", (RenderFragment<EditContext>)(sickDayContext => RenderSickDayFields));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(325, "div");
            builder.AddAttribute(326, "class", "row mb-4");
            builder.OpenElement(327, "div");
            builder.AddAttribute(328, "class", "col-md");
            builder.OpenComponent<TelerikGrid<EmployeeSickDayGridViewModel>>(329);
            builder.AddAttribute(330, "Sortable", true);
            // Paging is off, so each read returns every matching row for the employee in one list.
            builder.AddAttribute(331, "Pageable", false);
            builder.AddAttribute(332, "Groupable", false);
            builder.AddAttribute(333, "OnRowRender", (Action<GridRowRenderEventArgs>)(obj => obj.Class = "row-hover"));
            // The grid fetches rows through this callback on first render and on every Rebind,
            // rather than from a bound Data collection.
            builder.AddAttribute(334, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
            builder.AddAttribute(335, "SelectionMode", Telerik.Blazor.GridSelectionMode.None);
            builder.AddAttribute(336, "FilterMode", Telerik.Blazor.GridFilterMode.FilterMenu);
            builder.AddAttribute(337, "GridColumns", (RenderFragment)RenderSickDayColumns);
            builder.AddComponentReferenceCapture(379, component => _grid = (TelerikGrid<EmployeeSickDayGridViewModel>)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the sick-day fields with their own DataAnnotations validator, separate from the
        /// employee form's validator.
        /// </summary>
        private void RenderSickDayFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(274);
            builder.CloseComponent();

            builder.OpenElement(276, "div");
            builder.AddAttribute(277, "class", "row");

            builder.OpenElement(278, "div");
            builder.AddAttribute(279, "class", "col-md-4");
            builder.OpenComponent<HxInputDate<DateTime?>>(280);
            builder.AddAttribute(281, "Label", "Date");
            builder.AddAttribute(282, "LabelCssClass", "small text-muted");
            builder.AddAttribute(283, "Value", _sickDayModel.DateOfSickDayUTc);
            builder.AddAttribute(284, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _sickDayModel.DateOfSickDayUTc = value));
            builder.AddAttribute(285, "ValueExpression", (Expression<Func<DateTime?>>)(() => _sickDayModel.DateOfSickDayUTc));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(287, "div");
            builder.AddAttribute(288, "class", "col-md-4");
            builder.OpenComponent<HxSwitch>(289);
            builder.AddAttribute(290, "Label", "Send Email");
            builder.AddAttribute(291, "LabelCssClass", "small text-muted");
            builder.AddAttribute(292, "Value", _sickDayModel.SendEmployeeEmail);
            builder.AddAttribute(293, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _sickDayModel.SendEmployeeEmail = value));
            builder.AddAttribute(294, "ValueExpression", (Expression<Func<bool>>)(() => _sickDayModel.SendEmployeeEmail));
            builder.CloseComponent();
            builder.CloseElement();

            // An empty third column keeps the date and email switch at one-third width each.
            builder.AddMarkupContent(295, "<div class=\"col-md-4\"></div>");
            builder.CloseElement();

            builder.OpenElement(297, "div");
            builder.AddAttribute(298, "class", "row");
            builder.OpenElement(299, "div");
            builder.AddAttribute(300, "class", "col-md");
            builder.OpenComponent<HxInputTextArea>(301);
            builder.AddAttribute(302, "rows", "4");
            builder.AddAttribute(303, "Label", "Note");
            builder.AddAttribute(304, "LabelCssClass", "small text-muted");
            builder.AddAttribute(305, "Value", _sickDayModel.Note);
            builder.AddAttribute(306, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _sickDayModel.Note = value));
            builder.AddAttribute(307, "ValueExpression", (Expression<Func<string>>)(() => _sickDayModel.Note));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(309, "div");
            builder.AddAttribute(310, "class", "row");
            builder.OpenElement(311, "div");
            builder.AddAttribute(312, "class", "col-md");
            builder.OpenComponent<HxButton>(313);
            builder.AddAttribute(314, "Text", "Cancel");
            builder.AddAttribute(315, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddAttribute(316, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelSickDayEdit));
            builder.AddAttribute(317, "Size", (ButtonSize?)ButtonSize.Small);
            builder.CloseComponent();
            builder.AddContent(318, " ");
            // The submit button is tied to the sick-day form by id, and a valid submit reaches
            // SaveSickDay.
            builder.OpenComponent<HxSubmit>(319);
            builder.AddAttribute(320, "Text", "Save Sick Day");
            builder.AddAttribute(321, "FormId", "sickdayform");
            builder.AddAttribute(322, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(323, "Size", (ButtonSize?)ButtonSize.Small);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Defines the Date, Note and Actions columns. Field names must match properties of the
        /// grid row model so that sorting and filter requests apply to them.
        /// </summary>
        private void RenderSickDayColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(338);
            builder.AddAttribute(339, "Field", "SickDayDate");
            builder.AddAttribute(340, "Title", "Date");
            builder.AddAttribute(341, "Width", "140px");
            builder.AddAttribute(342, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                if (context is EmployeeSickDayGridViewModel sickDay)
                {
                    cellBuilder.OpenElement(343, "span");
                    // Formats with the "d" short-date pattern of the current culture. A null date
                    // renders an empty cell.
                    cellBuilder.AddContent(344, sickDay.SickDayDate?.ToString("d"));
                    cellBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(346);
            builder.AddAttribute(347, "Field", "Note");
            builder.AddAttribute(348, "Title", "Note");
            builder.AddAttribute(349, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                if (context is EmployeeSickDayGridViewModel sickDay)
                {
                    cellBuilder.OpenComponent<HxTooltip>(350);
                    // The tooltip names who recorded the sick day, while the note itself is cut
                    // off with an ellipsis at 300px.
                    cellBuilder.AddAttribute(351, "Text", "Added by " + sickDay.RecordedByName);
                    cellBuilder.AddAttribute(352, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenElement(353, "span");
                        tooltipBuilder.AddAttribute(354, "style", "overflow: hidden;text-overflow: ellipsis;white-space: nowrap; max-width: 300px");
                        tooltipBuilder.AddContent(355, sickDay.Note);
                        tooltipBuilder.CloseElement();
                    }));
                    cellBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(357);
            builder.AddAttribute(358, "Width", "100px");
            builder.AddAttribute(359, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddMarkupContent(360, "Actions")));
            builder.AddAttribute(361, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                if (context is EmployeeSickDayGridViewModel sickDay)
                {
                    cellBuilder.OpenElement(362, "div");
                    cellBuilder.AddAttribute(363, "class", "hover-target");

                    cellBuilder.OpenComponent<HxTooltip>(364);
                    cellBuilder.AddAttribute(365, "Text", "Edit this sick day");
                    cellBuilder.AddAttribute(366, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<HxIcon>(367);
                        tooltipBuilder.AddAttribute(368, "Icon", BootstrapIcon.PencilFill);
                        tooltipBuilder.AddAttribute(369, "style", "cursor: pointer;margin-left: 10px;");
                        // Each row's lambda captures that row's Id, so the pencil icon loads
                        // exactly that sick day into the form.
                        tooltipBuilder.AddAttribute(370, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditSickDay(sickDay.Id)));
                        tooltipBuilder.CloseComponent();
                    }));
                    cellBuilder.CloseComponent();

                    cellBuilder.OpenComponent<HxTooltip>(372);
                    cellBuilder.AddAttribute(373, "Text", "Delete this sick day");
                    cellBuilder.AddAttribute(374, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<HxIcon>(375);
                        tooltipBuilder.AddAttribute(376, "Icon", BootstrapIcon.Trash);
                        tooltipBuilder.AddAttribute(377, "style", "cursor: pointer;margin-left: 10px;");
                        // Passes this row's Id to DeleteSickDay, which still asks for confirmation
                        // before deleting.
                        tooltipBuilder.AddAttribute(378, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteSickDay(sickDay.Id)));
                        tooltipBuilder.CloseComponent();
                    }));
                    cellBuilder.CloseComponent();

                    cellBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Footer buttons: Cancel or Close runs the dirty check, and users with the EditEmployees
        /// permission also get two save buttons. "Save &amp; continue" submits editForm and keeps
        /// the panel open, while "Save" runs SaveAndClose.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(383, "div");
            builder.AddAttribute(384, "class", "w-100");
            builder.AddMarkupContent(385, "<div style=\"float: left;\"></div>");
            builder.OpenElement(386, "div");
            builder.AddAttribute(387, "style", "float: right;");

            builder.OpenComponent<HxButton>(388);
            // The wording follows IsNew, so it changes from Cancel to Close after the first
            // successful create.
            builder.AddAttribute(389, "Text", IsNew ? "Cancel" : "Close");
            builder.AddAttribute(390, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCloseClick));
            builder.AddAttribute(391, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.CloseComponent();
            builder.AddContent(392, " ");

            builder.OpenComponent<AuthorizeView>(393);
            builder.AddAttribute(394, "Policy", "Permissions.HumanResources.EditEmployees");
            builder.AddAttribute(395, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => saveBuilder =>
            {
                saveBuilder.OpenComponent<HxSubmit>(396);
                saveBuilder.AddAttribute(397, "FormId", "editForm");
                saveBuilder.AddAttribute(398, "Color", (ThemeColor?)ThemeColor.Primary);
                saveBuilder.AddAttribute(399, "Outline", (bool?)true);
                // Disabled while a save request is in flight. The plain Save button has no such
                // guard.
                saveBuilder.AddAttribute(400, "Enabled", (bool?)!_saving);
                saveBuilder.AddAttribute(401, "Text", "Save & continue");
                saveBuilder.CloseComponent();
                saveBuilder.AddContent(402, " ");
                saveBuilder.OpenComponent<HxButton>(403);
                saveBuilder.AddAttribute(404, "Color", (ThemeColor?)ThemeColor.Primary);
                saveBuilder.AddAttribute(405, "Text", "Save");
                saveBuilder.AddAttribute(406, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndClose));
                saveBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Applied to the component at class level. It selects interactive WebAssembly rendering
        /// with prerendering off, so the panel is rendered only in the browser.
        /// </summary>
        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
