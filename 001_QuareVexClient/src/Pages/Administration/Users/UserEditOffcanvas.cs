/*
 * Renders a side panel, gated by an authorization policy, that adds or edits a user account. It
 * has tabs for details, alerts, permissions and an optional DevOps link. A parent opens it through
 * AddEditAsync, which shows the panel and then calls LoadDataAsync. That call fetches clients,
 * Slack users, the user record and the DevOps flag in parallel, then loads permissions and the
 * client's project and application lists. The whole UI is built by hand in BuildRenderTree and its
 * helpers, which read and write the shared UserEditModel and the flags the load methods set. Save
 * sends the model, then the chosen permission claims, hides the panel and raises OffcanvasClosed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

using Telerik.Blazor.Components;

using QuareVex.Client.Components.Generic.Selectors;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.AccountTypes;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Users;

using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Permission;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.AccountTypes;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Permissions;
using QuareVex.Shared.Models.Users;

namespace QuareVex.Client.Pages.Administration.Users
{
    using AccountTypes = QuareVex.Shared.Constants.Authentication.AccountTypes;

    /// <summary>
    /// Runs the component with interactive WebAssembly rendering and prerendering turned off
    /// through the nested attribute at the bottom. OnInitializedAsync and every data load therefore
    /// happen in the browser, not in a server prerender pass. A parent drives the component by
    /// calling AddEditAsync, and the component reports closing through the OffcanvasClosed
    /// callback.
    /// </summary>
    [UserEditOffcanvas.WebAssemblyNoPrerender]
    public class UserEditOffcanvas : ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        protected IHxMessengerService MessengerService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        protected IHxMessageBoxService MessageBox { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private NavigationManager NavigationManager { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private UserService UserService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private ClientService ClientService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private ProjectService ProjectService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private ApplicationService ApplicationService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        protected AccountTypeService AccountTypeService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private DevOpsService DevOpsService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private ImpersonationService ImpersonationService { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private StateContainer StateContainer { get; set; }
        /// <summary>
        /// Named like a method but holds the provider itself; OnInitializedAsync calls its
        /// GetAuthenticationStateAsync once and caches the result in _authState.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
        private AuthenticationStateProvider GetAuthenticationStateAsync { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private IAuthorizationService AuthService { get; set; }
        /// <summary>
        /// Raised after a successful save or delete and after Cancel/Close, each time after the
        /// panel has been hidden, so the parent can react to the closed panel.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public EventCallback OffcanvasClosed { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildOffcanvas when the panel first renders; it stays
        /// null while the AuthorizeView denies access, which turns AddEditAsync into a no-op.
        /// </summary>
        private HxOffcanvas _offcanvas;
        /// <summary>
        /// Captured EditForm whose EditContext is handed to Save by the Save &amp; Email and Save
        /// &amp; Text handlers, whose buttons sit in the footer outside the form.
        /// </summary>
        private EditForm form { get; set; }

        /// <summary>
        /// Every input binds to this model. LoadDataAsync replaces it wholesale, but the setter
        /// lambdas built at render time read this property when they run, so they always reach the
        /// current instance.
        /// </summary>
        private UserEditModel UserEditModel { get; set; } = new();
        /// <summary>
        /// Messages from the server response. Save and DeleteAsync fill it on failure; it is
        /// cleared at the start of each save, delete and AddEditAsync. BuildDetails lists its
        /// entries inside the invalid-feedback block.
        /// </summary>
        private List<string> _additionalErrors = new();
        /// <summary>
        /// True when LoadDataAsync got a non-blank tenantId; together with _isSysAdmin it decides
        /// which account-type list BuildDetails offers.
        /// </summary>
        private bool _editingTenantUser;
        /// <summary>
        /// True when LoadDataAsync got a non-blank clientId; BuildDetails uses it to pick which
        /// impersonation permission to check.
        /// </summary>
        private bool _editingCustomerUser;
        /// <summary>
        /// Computed once in OnInitializedAsync from the signed-in user's AccountType claim and not
        /// recomputed afterwards.
        /// </summary>
        private bool _isSysAdmin = false;
        private string Title => IsNew ? "Add User" : "Edit User";
        /// <summary>
        /// Drives the spinner on both Save &amp; Email and Save &amp; Text, so either running
        /// action spins both buttons.
        /// </summary>
        private bool _resettingPassword;
        private bool _saving;
        /// <summary>
        /// Active tab id, fed back from HxTabPanel through ActiveTabIdChanged so re-renders keep
        /// the current tab; AddEditAsync resets it to details.
        /// </summary>
        private string _persistentTabId = "details";
        IEnumerable<DropdownItem> _devOpsUsers;
        IEnumerable<DropdownItem> _clients;
        IEnumerable<DropdownItem> _slackUsers;
        bool _isDevOpsEnabled;
        /// <summary>
        /// Permission rows built by reflection in LoadPermissions; BuildPermissions groups and
        /// filters them for display.
        /// </summary>
        private List<PermissionModel> _perms = new();
        /// <summary>
        /// Search text for the permission tab; an empty string matches every group because
        /// string.Contains with an empty argument returns true.
        /// </summary>
        private string _permissionKeyword = "";
        bool _loading;

        /// <summary>
        /// Account type fetched by name in LoadPermissions. Its PermissionsAllowed list filters the
        /// permission rows, and its PermissionsDefaulted list seeds an empty permission list.
        /// </summary>
        AccountTypeEditModel _accountTypeModel;
        /// <summary>
        /// False while LoadSlackUsers is fetching, which disables the Slack selector until the new
        /// list has arrived.
        /// </summary>
        bool _slackSelectorEnabled = false;
        /// <summary>
        /// A model without an Id counts as new. This switches Save between Add and Update and
        /// changes the title and the Cancel/Close label. After a successful add, Save copies the
        /// returned Id in, and the same model then counts as existing.
        /// </summary>
        bool IsNew => UserEditModel?.Id == null;
        AuthenticationState _authState;
        /// <summary>
        /// Selector data for the customer allowed-lists. It is null until LoadAllowedLists first
        /// runs with a client id, and after that it is never null because a null service result
        /// becomes an empty list.
        /// </summary>
        List<DropdownItem>? _clientProjects;
        List<DropdownItem>? _clientApplications;

        /// <summary>
        /// Caches the authentication state once; LoadPermissions reads _authState for its System
        /// Admin check, so it relies on this having completed.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _authState = await GetAuthenticationStateAsync.GetAuthenticationStateAsync();
            _isSysAdmin = _authState.User.Claims.HasClaimAnyValue("AccountType", "System Admin");
        }

        /// <summary>
        /// Rebuilds _perms for the given account type and sets UserEditModel.Permissions to the
        /// values shown as checked. For a saved user the stored claims are fetched again, so
        /// calling this after an account-type change drops checkbox edits not yet saved. For a new
        /// user the list starts empty. In both cases an empty list is then seeded from the account
        /// type's PermissionsDefaulted.
        /// </summary>
        private async Task LoadPermissions(string accountTypeName)
        {
            // Cleared first so every early return below leaves the tab with no rows rather than
            // rows from the previous account type.
            this._perms.Clear();

            // A null account type, as for a new user before a type is picked, shows no permissions
            // and leaves UserEditModel.Permissions as it was.
            if (accountTypeName == null)
                return;

            // An unknown name yields an empty model with no allowed list. The filter below then
            // drops every permission, unless the type is System Admin or Developer and the viewer
            // is a System Admin.
            if (accountTypeName != null)
                this._accountTypeModel = await AccountTypeService.GetByName(accountTypeName) ?? new();
            else this._accountTypeModel = new();



            // get user permissions
            if (UserEditModel.Id != null)
            {
                // A null result stops here, leaving _perms empty and the model's previous
                // permission list in place.
                var t = await this.UserService.GetUserPermissions(UserEditModel.Id);

                if (t == null)
                    return;

                // Rebuilt from the ClaimValue of each returned claim, replacing whatever list the
                // model arrived with.
                UserEditModel.Permissions = new List<string>();
                t.ForEach(p =>
                {
                    this.UserEditModel.Permissions.Add(p.ClaimValue);
                });
            }

            // default permissions
            if (UserEditModel.Id == null)
                UserEditModel.Permissions = new List<string>();

            // Defaults apply whenever the list is empty, so an existing user with no stored claims
            // is also shown the account type's defaults, and these are saved if Save is pressed.
            // Example: a type with PermissionsDefaulted A and B and a user with no stored claims
            // ends with Permissions A and B checked.
            if (UserEditModel.Permissions.Any() != true && this._accountTypeModel.PermissionsDefaulted != null)
            {
                this._accountTypeModel.PermissionsDefaulted.ForEach(p =>
                {
                    UserEditModel.Permissions.Add(p);

                });
            }





            // Each nested type of Permissions is one category. Its DisplayName and Description
            // attributes become the group name and text, defaulting to empty strings so the search
            // in BuildPermissions never calls Contains on null.
            Type[] actionPermissionTypes = typeof(Permissions).GetNestedTypes();
            foreach (Type type in actionPermissionTypes)
            {
                string categoryName = string.Empty;
                string categoryDescription = string.Empty;

                var displayName = type.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
                if (displayName != null)
                    categoryName = displayName.DisplayName;

                DescriptionAttribute description = type.GetCustomAttributes(typeof(DescriptionAttribute), true).FirstOrDefault() as DescriptionAttribute;
                if (description != null)
                    categoryDescription = description.Description;

                // Static properties of any visibility, inherited ones included, are the individual
                // permissions; each property's value is the claim value stored for the user.
                var subPermissions = type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

                foreach (var item in subPermissions)
                {
                    // Properties whose value is null produce no row.
                    var value = item.GetValue(null);
                    if (value != null)
                    {
                        string claimValue = value.ToString();
                        string claimDisplayName = string.Empty;
                        string claimDescription = string.Empty;


                        var u = new PermissionModel();

                        var u2 = item.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
                        if (u2 != null)
                            claimDisplayName = u2.DisplayName;

                        DescriptionAttribute u3 = item.GetCustomAttributes(typeof(DescriptionAttribute), true).FirstOrDefault() as DescriptionAttribute;
                        if (u3 != null)
                            claimDescription = u3.Description;

                        // only add claims that the account type allows
                        if (this._accountTypeModel.PermissionsAllowed?.Contains(claimValue ?? "") != true)
                        {
                            // A claim missing from the account type's allowed list is dropped
                            // unless the edited type is System Admin or Developer and the
                            // signed-in viewer has the System Admin account type. Example: editing
                            // a Developer whose allowed list lacks claim X shows X to a System
                            // Admin viewer and hides it from anyone else. For any other account
                            // type, X is hidden from every viewer.
                            if (accountTypeName != "System Admin" && accountTypeName != "Developer")
                                continue;
                            else
                            {
                                // anything accessible by developer and system admin should only be seen by those who are system admin
                                if (!_authState.User.Claims.HasClaimAnyValue("AccountType", "System Admin"))
                                    continue;
                            }
                        }

                        // Rows carry the edited user's Id, which is null for a new user.
                        u.RoleId = this.UserEditModel.Id;
                        u.ClaimValue = claimValue;
                        u.ClaimType = "Permission";
                        u.Group = categoryName;
                        u.Description = categoryDescription;
                        u.UserId = UserEditModel.Id;
                        u.ClaimDisplayName = claimDisplayName;
                        u.ClaimDescription = claimDescription;
                        this._perms.Add(u);

                    }
                }
            }
        }

        /// <summary>
        /// Fills the project and application selectors for the customer allowed-lists from the
        /// given client. A null client id does nothing, so the previous lists stay on screen. For a
        /// new user both allow-all switches are turned on first, so the multi-selects start
        /// disabled; an existing user keeps its saved flags.
        /// </summary>
        private async Task LoadAllowedLists(string clientId)
        {
            if (clientId != null)
            {
                if (IsNew == true)
                {
                    UserEditModel.AllApplicationsAllowed = true;
                    UserEditModel.AllProjectsAllowed = true;
                }


                // A null selector result becomes an empty list, so after this runs neither list is
                // null.
                _clientProjects = (await ProjectService.GetSelectorByClientId(clientId))?.ToList() ?? new();
                _clientApplications = (await ApplicationService.GetSelectorByClientId(clientId))?.ToList() ?? new();
            }
        }

        /// <summary>
        /// Disables the Slack selector, fetches its options and enables it again. forceRefresh is
        /// passed straight to GetSlackUserSelectors: the initial load passes false and the refresh
        /// button in BuildDetails passes true.
        /// </summary>
        private async Task LoadSlackUsers(bool forceRefresh) {
            _slackSelectorEnabled = false;
            _slackUsers = await UserService.GetSlackUserSelectors(forceRefresh);
            _slackSelectorEnabled = true;
        }

        /// <summary>
        /// Loads everything the panel needs for one user and ends with an explicit StateHasChanged.
        /// The explicit call is needed because this method is reached from the parent through
        /// AddEditAsync rather than from one of this component's own event handlers, after which
        /// Blazor re-renders automatically. With userId null a new model is built from tenantId and
        /// clientId; otherwise the user is fetched by id and client.
        /// </summary>
        protected async Task LoadDataAsync(string userId = null, string tenantId = null, string clientId = null)
        {
            _loading = true;

            // Blank or whitespace ids count as absent. These flags outlive the load and steer the
            // account-type list and the impersonation check during rendering.
            _editingTenantUser = !string.IsNullOrWhiteSpace(tenantId);
            _editingCustomerUser = !string.IsNullOrWhiteSpace(clientId);

            // The four independent requests below are started without awaiting so they run
            // concurrently. WhenAll waits for all of them, and the later awaits only read results
            // of tasks that have already finished.
            Task<IEnumerable<DropdownItem>> getClientsTask = this.ClientService.GetSelector();

            Task loadSlackTask = this.LoadSlackUsers(false);

            Task<UserEditModel> getUserTask = userId != null ? this.UserService.GetById(userId, clientId)
                    : Task.FromResult(new UserEditModel { TenantId = tenantId, ClientId = clientId });

            Task<bool> isDevOpsEnabledTask = this.DevOpsService.IsEnabled();

            await Task.WhenAll(getClientsTask, loadSlackTask, getUserTask, isDevOpsEnabledTask);

            _clients = await getClientsTask;

            UserEditModel? u = await getUserTask;
            // A missing user falls back to an empty model, which has no Id and is therefore
            // treated as new from here on.
            UserEditModel = u ?? new();

            _isDevOpsEnabled = await isDevOpsEnabledTask;

            // When editing, permissions and allowed lists load in parallel from the fetched
            // model's own account type and client. A new user gets empty permission rows and an
            // empty account-type model; its rows only appear once AccountTypeChanged runs
            // LoadPermissions.
            if (userId != null)
            {
                // permissions only need to be loaded if we are editing
                await Task.WhenAll(LoadPermissions(UserEditModel.AccountType), LoadAllowedLists(UserEditModel.ClientId));
            }
            else
            {
                this._perms.Clear();
                this._accountTypeModel = new();
                await LoadAllowedLists(UserEditModel.ClientId);
            }


            // DevOps users are fetched after the other loads and only when the DevOps check
            // returned true; otherwise _devOpsUsers keeps whatever it held before.
            if (_isDevOpsEnabled == true)
                _devOpsUsers = await DevOpsService.GetUsersSelector();


            _loading = false;

            this.StateHasChanged();
        }


        /// <summary>
        /// Public entry point for the parent. It returns at once if the offcanvas has not been
        /// captured, which happens before the first render or while the AuthorizeView denies
        /// access. Otherwise it clears the tab, search text and extra errors left from the previous
        /// use, opens the panel and only then loads data. Pass userId to edit a user; pass only
        /// tenantId or clientId to create one under that tenant or client.
        /// </summary>
        public async Task AddEditAsync(string userId = null, string tenantId = null, string clientId = null)
        {
            if (this._offcanvas == null)
                return;

            this._persistentTabId = "details";


            this._permissionKeyword = "";

            _additionalErrors.Clear();

            await this._offcanvas.ShowAsync();

            await LoadDataAsync(userId, tenantId, clientId);
        }

        /// <summary>
        /// The EditForm calls this only after data-annotation validation passes; the footer's Save
        /// button submits the form through its FormId.
        /// </summary>
        private async Task OnValidSubmit(EditContext editContext)
        {
            await this.Save(editContext);
        }

        /// <summary>
        /// Adds or updates the user, then stores permissions in a second call that needs the user's
        /// Id, which is why a new user's Id is copied from response.Data first. On success the
        /// panel is hidden and OffcanvasClosed is raised. On failure the response is turned into
        /// messages through the edit context and _additionalErrors. The response is returned so the
        /// Save &amp; Email and Save &amp; Text handlers can decide whether to go on.
        /// </summary>
        private async Task<ApiResponse<string>> Save(EditContext editContext)
        {
            this._saving = true;

            _additionalErrors.Clear();

            ApiResponse<string> response;
            if (IsNew)
                response = await this.UserService.Add(UserEditModel);
            else
                response = await this.UserService.Update(UserEditModel);



            if (response.HttpResponseMessage.IsSuccessStatusCode == true)
            {
                if (IsNew == true)
                    UserEditModel.Id = response.Data;

                // With a null permission list no permission update is sent.
                if (UserEditModel.Permissions != null)
                    await this.UserService.UpdateUserPermissions(UserEditModel.Permissions, UserEditModel.Id);

                await this._offcanvas.HideAsync();
                await this.OffcanvasClosed.InvokeAsync();
            }
            else
            {
                // Replaces _additionalErrors with the list the helper returns, which BuildDetails
                // then displays; the helper also receives the edit context for field-level
                // messages.
                _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
            }

            this._saving = false;

            return response;
        }

        /// <summary>
        /// Calls Save directly rather than submitting the form, passing the captured form's
        /// EditContext for server messages. Any model-state or extra error in the response stops
        /// the flow here. On success Save has already hidden the panel and raised OffcanvasClosed
        /// before the reset request is sent and the success toast appears.
        /// </summary>
        private async Task SendPasswordResetAsync()
        {
            ApiResponse<string> r = await this.Save(form?.EditContext);

            if (r.ModelStateErrors.Any() == true || r.AdditionalErrors.Any() == true)
                return;


            // Checked after saving because a new user only gets an Id from a successful Save.
            if (UserEditModel.Id == null)
                return;

            _resettingPassword = true;
            await Task.Delay(1);

            await this.UserService.ResetPassword(UserEditModel.Id);

            // AutohideDelay is in milliseconds, so the success toast closes after three seconds.
            MessengerService.AddMessage(new MessengerMessage { Title = "Sent", Text = "Password reset email was sent.", Icon = BootstrapIcon.CheckCircle, CssClass = "bg-success text-white", AutohideDelay = 3000 });

            _resettingPassword = false;
        }

        /// <summary>
        /// Follows the same save-then-act sequence as SendPasswordResetAsync, but asks the user
        /// service for an activation text and shows no confirmation message. It shares the
        /// _resettingPassword spinner flag.
        /// </summary>
        private async Task UserActivationTextAsync() {
            ApiResponse<string> r = await this.Save(form?.EditContext);

            if (r.ModelStateErrors.Any() == true || r.AdditionalErrors.Any() == true)
                return;

            if (UserEditModel.Id == null)
                return;

            _resettingPassword = true;
            await Task.Delay(1);

            await this.UserService.UserActivationText(UserEditModel.Id);

            _resettingPassword = false;
        }
        /// <summary>
        /// Only works for saved users. On a successful start it navigates to the root with
        /// forceLoad set, which reloads the whole app from the server instead of using client-side
        /// routing. On failure nothing happens and no message is shown.
        /// </summary>
        private async Task ImpersonateAsync() {
            if (UserEditModel.Id == null)
                return;

            bool isSuccess = await this.ImpersonationService.StartImpersonation(UserEditModel.Id);
            if (isSuccess == true) {
                NavigationManager.NavigateTo("/", true);
            }
        }

        /// <summary>
        /// Asks for confirmation first; declining only clears the previous extra errors. A failed
        /// delete shows the response's AdditionalErrors as they are, without the server-validation
        /// helper that Save uses, so no field messages are set.
        /// </summary>
        private async Task DeleteAsync()
        {
            _additionalErrors.Clear();

            if (await MessageBox.ConfirmAsync("Delete User", "Are you sure you want to delete this user?"))
            {

                var response = await this.UserService.Delete(UserEditModel);

                if (response.HttpResponseMessage.IsSuccessStatusCode == true)
                {
                    await this._offcanvas.HideAsync();
                    await this.OffcanvasClosed.InvokeAsync();
                }
                else
                {
                    _additionalErrors = response.AdditionalErrors;
                }
            }
        }

        /// <summary>
        /// Closes without saving. Edits stay in UserEditModel, but the next AddEditAsync call
        /// replaces the model, so they are not carried over.
        /// </summary>
        private async Task HandleCloseClick()
        {
            await this._offcanvas.HideAsync();
            await this.OffcanvasClosed.InvokeAsync();
        }

        /// <summary>
        /// Bound as ValueChanged of the account-type select, so setting the model value here is
        /// what makes the choice stick; the permission tab is then rebuilt for the new type.
        /// </summary>
        private async Task AccountTypeChanged(string accountType)
        {
            this.UserEditModel.AccountType = accountType;

            await LoadPermissions(accountType);
        }

        /// <summary>
        /// Bound as ValueChanged of the client select for Customer Users. Clearing the client
        /// leaves the old project and application lists in place because LoadAllowedLists ignores a
        /// null id.
        /// </summary>
        private async Task ClientChanged(string clientId)
        {
            this.UserEditModel.ClientId = clientId;

            await LoadAllowedLists(clientId);
        }

        /// <summary>
        /// Wraps everything in a TelerikLayout and an AuthorizeView with the named policy. Only the
        /// Authorized fragment is supplied, so unauthorized users get no offcanvas and _offcanvas
        /// is never captured.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                layoutBuilder.AddComponentParameter(3, "Policy", "Edit User or Edit Client Details");
                layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authBuilder => BuildOffcanvas(authBuilder, authContext)));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A static backdrop and no header close button mean the panel closes only through the
        /// footer buttons or a successful save or delete. The EditForm's Id, UserForm, is what the
        /// footer's HxSubmit targets through FormId, because the footer template lies outside the
        /// form element. Sequence numbers are fixed per call site so Blazor's diff can match frames
        /// between renders.
        /// </summary>
        private void BuildOffcanvas(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<HxOffcanvas>(5);
            builder.AddComponentParameter(6, "Size", OffcanvasSize.Large);
            builder.AddComponentParameter(7, "Backdrop", OffcanvasBackdrop.Static);
            builder.AddComponentParameter(8, "ShowCloseButton", false);
            builder.AddAttribute(9, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(10, "h5");
                headerBuilder.AddAttribute(11, "class", "mb-0");
                headerBuilder.AddContent(12, Title);
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(13, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                if (UserEditModel != null)
                {
                    bodyBuilder.OpenComponent<EditForm>(14);
                    bodyBuilder.AddComponentParameter(15, "Id", "UserForm");
                    bodyBuilder.AddComponentParameter(16, "Model", UserEditModel);
                    bodyBuilder.AddComponentParameter(17, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                    bodyBuilder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildTabs(formBuilder, authContext)));
                    // Keeps form pointing at the current EditForm for the Save & Email and Save &
                    // Text handlers.
                    bodyBuilder.AddComponentReferenceCapture(420, value => form = (EditForm)value);
                    bodyBuilder.CloseComponent();
                }

                // Overlay that is visible while _loading is true, which spans the whole of
                // LoadDataAsync.
                bodyBuilder.OpenComponent<TelerikLoaderContainer>(421);
                bodyBuilder.AddComponentParameter(422, "Text", "Loading...");
                bodyBuilder.AddComponentParameter(423, "Visible", _loading);
                bodyBuilder.CloseComponent();
            }));
            builder.AddAttribute(424, "FooterTemplate", (RenderFragment)BuildFooter);
            builder.AddComponentReferenceCapture(463, value => _offcanvas = (HxOffcanvas)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// HxTabPanel renders only the active tab's content. The tab id round-trips through
        /// _persistentTabId, so a re-render after a load keeps the chosen tab.
        /// </summary>
        private void BuildTabs(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<HxTabPanel>(19);
            builder.AddComponentParameter(20, "NavVariant", NavVariant.Underline);
            builder.AddComponentParameter(21, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            builder.AddComponentParameter(22, "InitialActiveTabId", _persistentTabId);
            builder.AddComponentParameter(23, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, e => _persistentTabId = e));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(tabsBuilder =>
            {
                tabsBuilder.OpenComponent<HxTab>(25);
                tabsBuilder.AddComponentParameter(26, "Title", "Details");
                tabsBuilder.AddComponentParameter(27, "Id", "details");
                tabsBuilder.AddComponentParameter(28, "ContentCssClass", "sc-tab");
                tabsBuilder.AddAttribute(29, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<HxCard>(30);
                    contentBuilder.AddComponentParameter(31, "CssClass", "");
                    contentBuilder.AddAttribute(32, "BodyTemplate", (RenderFragment)(cardBuilder => BuildDetails(cardBuilder, authContext)));
                    contentBuilder.CloseComponent();

                    // The Alerts card appears only once an account type is set and it is not
                    // Customer User; BuildAlerts repeats the Customer User check.
                    if (UserEditModel.AccountType != null && UserEditModel.AccountType != "Customer User")
                    {
                        contentBuilder.OpenComponent<HxCard>(290);
                        contentBuilder.AddAttribute(291, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                        {
                            headerBuilder.AddMarkupContent(292, "Alerts");
                        }));
                        contentBuilder.AddAttribute(293, "BodyTemplate", (RenderFragment)BuildAlerts);
                        contentBuilder.CloseComponent();
                    }
                }));
                tabsBuilder.CloseComponent();

                tabsBuilder.OpenComponent<HxTab>(319);
                tabsBuilder.AddComponentParameter(320, "Title", "Permissions");
                tabsBuilder.AddComponentParameter(321, "Id", "permissions");
                tabsBuilder.AddComponentParameter(322, "ContentCssClass", "sc-tab");
                tabsBuilder.AddAttribute(323, "Content", (RenderFragment)BuildPermissions);
                tabsBuilder.CloseComponent();

                // The DevOps tab needs the DevOps check to have returned true and the same
                // account-type rule as the Alerts card.
                if (_isDevOpsEnabled && UserEditModel.AccountType != null && UserEditModel.AccountType != "Customer User")
                {
                    tabsBuilder.OpenComponent<HxTab>(396);
                    tabsBuilder.AddComponentParameter(397, "Title", "Devops");
                    tabsBuilder.AddComponentParameter(398, "Id", "devops");
                    tabsBuilder.AddComponentParameter(399, "ContentCssClass", "sc-tab");
                    tabsBuilder.AddAttribute(400, "Content", (RenderFragment)BuildDevOps);
                    tabsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the details form in a Bootstrap grid. The account-type select, birthday input
        /// and active switch come from one of two blocks, chosen by whether the viewer is a System
        /// Admin and whether a tenant id was given. A type-specific selector follows: Client for
        /// Customer Users, Slack user for Company Users. Saved users also get a last-login line
        /// and, when permitted, an impersonate button.
        /// </summary>
        private void BuildDetails(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<DataAnnotationsValidator>(33);
            builder.CloseComponent();

            builder.OpenElement(35, "div");
            // An empty .is-invalid div placed before the .invalid-feedback sibling makes Bootstrap
            // display the feedback block, which is hidden otherwise; this is how the
            // _additionalErrors messages become visible.
            builder.AddMarkupContent(36, "<div class=\"is-invalid\"></div>");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "invalid-feedback");
            foreach (string error in _additionalErrors)
            {
                builder.OpenElement(39, "div");
                builder.AddContent(40, error);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "row gy-2");

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-md-6");
            // Each AddTextInput call uses seven sequence numbers from its base (46 to 52 here), so
            // the next base of 56 leaves room; keep such gaps when inserting fields.
            AddTextInput(builder, 46, "First Name", UserEditModel.FirstName, v => UserEditModel.FirstName = v, () => UserEditModel.FirstName);
            builder.CloseElement();

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "col-md-6");
            AddTextInput(builder, 56, "Last Name", UserEditModel.LastName, v => UserEditModel.LastName = v, () => UserEditModel.LastName);
            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "col-md-6");
            AddTextInput(builder, 66, "Email", UserEditModel.Email, v => UserEditModel.Email = v, () => UserEditModel.Email);
            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "col-md-4");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "hx-form-group position-relative");
            builder.AddMarkupContent(78, "<label class=\"form-label small text-muted\">Phone Number</label>");
            builder.OpenComponent<TelerikMaskedTextBox>(79);
            // In the Telerik mask, 0 is a required digit and 9 an optional digit or space, so the
            // seven digits after the parentheses must be filled while the three in parentheses may
            // be left blank.
            builder.AddComponentParameter(80, "Mask", "(999) 000-0000");
            builder.AddComponentParameter(81, "Class", "form-control w-100");
            builder.AddComponentParameter(82, "Value", UserEditModel.PhoneNumber);
            builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, v => UserEditModel.PhoneNumber = v));
            builder.AddComponentParameter(84, "ValueExpression", (Expression<Func<string>>)(() => UserEditModel.PhoneNumber));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            // Empty two-wide column filling the row next to the four-wide phone field.
            builder.AddMarkupContent(85, "<div class=\"col-md-2\"></div>");

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "col-md-6");
            AddTextInput(builder, 88, "Address", UserEditModel.Address, v => UserEditModel.Address = v, () => UserEditModel.Address);
            builder.CloseElement();

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "col-md-6");
            AddTextInput(builder, 98, "Address 2", UserEditModel.Address2, v => UserEditModel.Address2 = v, () => UserEditModel.Address2);
            builder.CloseElement();

            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "col-md-6");
            AddTextInput(builder, 108, "City", UserEditModel.City, v => UserEditModel.City = v, () => UserEditModel.City);
            builder.CloseElement();

            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "col-md-2");
            builder.OpenComponent<StateSelector>(118);
            builder.AddComponentParameter(119, "NullText", "");
            builder.AddComponentParameter(120, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(121, "ValidationMessageMode", ValidationMessageMode.Regular);
            builder.AddComponentParameter(122, "Value", UserEditModel.State);
            builder.AddComponentParameter(123, "ValueChanged", EventCallback.Factory.Create<string>(this, v => UserEditModel.State = v));
            builder.AddComponentParameter(124, "ValueExpression", (Expression<Func<string>>)(() => UserEditModel.State));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "col-md-4");
            AddTextInput(builder, 128, "Zip", UserEditModel.Zip, v => UserEditModel.Zip = v, () => UserEditModel.Zip);
            builder.CloseElement();

            // The && operator binds tighter than ||, so this reads as (System Admin and tenant
            // user) or not System Admin. The next block covers System Admin without a tenant, so
            // exactly one of the two runs. Example: a System Admin opening the panel with a
            // tenantId gets the customer or tenant-admin list, and without one gets the
            // system-admin list.
            if (_isSysAdmin && _editingTenantUser || !_isSysAdmin)
            {
                // The customer list applies when the viewer is a Customer User or the edited model
                // already has a client; otherwise the tenant-admin list applies. The bases 135,
                // 151 and 191 lie at least 16 apart because AddAccountTypeSelect uses base to
                // base+15.
                if (UserExtensions.HasAccountType(authContext.User, "Customer User") || UserEditModel.ClientId != null)
                    AddAccountTypeSelect(builder, 135, AccountTypes.CustomerList);
                else
                    AddAccountTypeSelect(builder, 151, AccountTypes.TenantAdminList);

                // AddBirthdayInput takes eleven numbers (167 to 177) and AddActiveSwitch twelve
                // (179 to 190), which is why the next block starts at 191.
                AddBirthdayInput(builder, 167);
                AddActiveSwitch(builder, 179);
            }

            if (_isSysAdmin && !_editingTenantUser)
            {
                AddAccountTypeSelect(builder, 191, AccountTypes.SystemAdminList);
                AddBirthdayInput(builder, 208);
                AddActiveSwitch(builder, 220);
            }

            // Only Customer Users pick a client; the change handler then reloads the allowed
            // project and application lists for that client.
            if (UserEditModel.AccountType == "Customer User")
            {
                builder.OpenElement(232, "div");
                builder.AddAttribute(233, "class", "col-md-6");
                builder.OpenComponent<HxSelect<string, DropdownItem>>(234);
                builder.AddComponentParameter(235, "Label", "Client");
                builder.AddComponentParameter(236, "Data", _clients);
                builder.AddComponentParameter(237, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
                builder.AddComponentParameter(238, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
                builder.AddComponentParameter(239, "Value", UserEditModel.ClientId);
                builder.AddComponentParameter(240, "ValueExpression", (Expression<Func<string>>)(() => UserEditModel.ClientId));
                builder.AddComponentParameter(241, "ValueChanged", EventCallback.Factory.Create<string>(this, ClientChanged));
                builder.AddComponentParameter(242, "AutoSort", false);
                builder.AddComponentParameter(243, "LabelCssClass", "small text-muted");
                builder.AddComponentParameter(244, "Nullable", true);
                builder.AddComponentParameter(245, "NullText", "Select a Client...");
                builder.AddComponentParameter(246, "NullDataText", "Loading...");
                builder.AddComponentParameter(247, "ValidationMessageMode", ValidationMessageMode.Regular);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(248, "<div class=\"col-md-6\"></div>");
            }
            else if (UserEditModel.AccountType == "Company User")
            {
                // Company Users can be linked to a Slack user; this select is disabled while
                // LoadSlackUsers runs.
                builder.OpenElement(249, "div");
                builder.AddAttribute(250, "class", "col-md-6");
                builder.OpenComponent<HxSelect<string, DropdownItem>>(251);
                builder.AddComponentParameter(252, "Label", "Slack User");
                builder.AddComponentParameter(253, "Data", _slackUsers);
                builder.AddComponentParameter(254, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
                builder.AddComponentParameter(255, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
                builder.AddComponentParameter(256, "AutoSort", false);
                builder.AddComponentParameter(257, "LabelCssClass", "small text-muted");
                builder.AddComponentParameter(258, "Nullable", true);
                builder.AddComponentParameter(259, "NullText", "Select a Slack user...");
                builder.AddComponentParameter(260, "NullDataText", "Loading...");
                builder.AddComponentParameter(261, "Enabled", _slackSelectorEnabled);
                builder.AddComponentParameter(262, "ValidationMessageMode", ValidationMessageMode.Regular);
                builder.AddComponentParameter(263, "Value", UserEditModel.SlackUserId);
                builder.AddComponentParameter(264, "ValueChanged", EventCallback.Factory.Create<string>(this, v => UserEditModel.SlackUserId = v));
                builder.AddComponentParameter(265, "ValueExpression", (Expression<Func<string>>)(() => UserEditModel.SlackUserId));
                builder.AddAttribute(266, "InputGroupEndTemplate", (RenderFragment)(groupBuilder =>
                {
                    groupBuilder.OpenComponent<HxTooltip>(267);
                    groupBuilder.AddComponentParameter(268, "Text", "Update Slack Users");
                    groupBuilder.AddAttribute(269, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<HxButton>(270);
                        tooltipBuilder.AddComponentParameter(271, "Icon", (IconBase)BootstrapIcon.CloudDownload);
                        tooltipBuilder.AddComponentParameter(272, "Color", ThemeColor.Secondary);
                        // The refresh button calls LoadSlackUsers with forceRefresh set to true.
                        tooltipBuilder.AddComponentParameter(273, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadSlackUsers(true)));
                        tooltipBuilder.CloseComponent();
                    }));
                    groupBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(274, "<div class=\"col-md-6\"></div>");
            }

            builder.OpenElement(275, "div");
            builder.AddAttribute(276, "class");
            builder.AddAttribute(277, "style", "margin-top: 20px;");
            if (!IsNew)
            {
                builder.OpenElement(278, "div");
                builder.AddAttribute(279, "class", "d-flex flex-row justify-content-between");
                builder.OpenElement(280, "div");
                builder.AddAttribute(281, "class", "small text-muted pt-2");
                builder.AddMarkupContent(282, "Last Login: ");
                // DateLastLoggedInUtc is converted to the browser's local time before display; a
                // null value reads Never.
                builder.AddContent(283, UserEditModel.DateLastLoggedInUtc.HasValue ? UserEditModel.DateLastLoggedInUtc.Value.ToLocalTime().ToString() : "Never");
                builder.CloseElement();
                builder.AddMarkupContent(284, "<div></div>");
                builder.OpenElement(285, "div");
                if (!IsNew)
                {
                    // System Admins can always impersonate. Other viewers need the impersonation
                    // permission for the kind of user, which depends on whether a client id was
                    // passed to LoadDataAsync.
                    if (_isSysAdmin
                        || (_editingCustomerUser && UserExtensions.HasPermission(authContext.User, "Permissions.UserManagement.ImpersonateCustomerUsers"))
                        || (!_editingCustomerUser && UserExtensions.HasPermission(authContext.User, "Permissions.UserManagement.ImpersonateCompanyUsers")))
                    {
                        builder.OpenComponent<HxButton>(286);
                        builder.AddComponentParameter(287, "Text", "Impersonate User");
                        builder.AddComponentParameter(288, "Color", ThemeColor.Primary);
                        builder.AddComponentParameter(289, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ImpersonateAsync));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Alert switches. The email switch appears for any type other than Customer User; the
        /// failed-build switch appears only when DevOps is also enabled.
        /// </summary>
        private void BuildAlerts(RenderTreeBuilder builder)
        {
            if (UserEditModel.AccountType != "Customer User")
            {
                builder.OpenElement(294, "div");
                builder.AddAttribute(295, "class", "row gy-2");
                builder.OpenElement(296, "div");
                builder.AddAttribute(297, "class", "col-md-12");
                // AddSwitch uses eight sequence numbers (298 to 305), so the next row starts at
                // 306.
                AddSwitch(builder, 298, "Email on ticket created", UserEditModel.EmailOnTicketCreated, v => UserEditModel.EmailOnTicketCreated = v, () => UserEditModel.EmailOnTicketCreated);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_isDevOpsEnabled && UserEditModel.AccountType != "Customer User")
            {
                builder.OpenElement(306, "div");
                builder.AddAttribute(307, "class", "row gy-2");
                builder.OpenElement(308, "div");
                builder.AddAttribute(309, "class", "col-md-12");
                AddSwitch(builder, 310, "Notify on failed production builds", UserEditModel.NotifyOnFailedBuild, v => UserEditModel.NotifyOnFailedBuild = v, () => UserEditModel.NotifyOnFailedBuild);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Customer Users first get a card that limits which client projects and applications they
        /// may reach. Every account type then gets a search box and one card per matching
        /// permission group, each holding a checkbox list bound to UserEditModel.Permissions.
        /// </summary>
        private void BuildPermissions(RenderTreeBuilder builder)
        {
            if (UserEditModel.AccountType == "Customer User")
            {
                builder.OpenComponent<HxCard>(324);
                builder.AddComponentParameter(325, "CssClass", "");
                builder.AddComponentParameter(326, "style", "margin-bottom: 20px;");
                builder.AddAttribute(327, "BodyTemplate", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenElement(328, "div");
                    cardBuilder.AddAttribute(329, "class", "row gy-2");
                    // AddAllowedList uses numbers up to base+21 (330 to 351), so the applications
                    // list starts at 353.
                    AddAllowedList(cardBuilder, 330, "Allow All Projects",
                        UserEditModel.AllProjectsAllowed, v => UserEditModel.AllProjectsAllowed = v, () => UserEditModel.AllProjectsAllowed,
                        _clientProjects, "-select allowed projects-", "Allowed Projects",
                        UserEditModel.AllowedProjectIds, v => UserEditModel.AllowedProjectIds = v, () => UserEditModel.AllowedProjectIds);
                    AddAllowedList(cardBuilder, 353, "Allow All Applications",
                        UserEditModel.AllApplicationsAllowed, v => UserEditModel.AllApplicationsAllowed = v, () => UserEditModel.AllApplicationsAllowed,
                        _clientApplications, "-select allowed applications-", "Allowed Applications",
                        UserEditModel.AllowedApplicationIds, v => UserEditModel.AllowedApplicationIds = v, () => UserEditModel.AllowedApplicationIds);
                    cardBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<HxInputText>(375);
            // BindEvent.OnChange updates the keyword when the field's change event fires rather
            // than on each keystroke, so groups are refiltered only after the edit is committed.
            builder.AddComponentParameter(376, "BindEvent", BindEvent.OnChange);
            builder.AddComponentParameter(377, "Placeholder", "Search...");
            builder.AddComponentParameter(378, "Value", _permissionKeyword);
            builder.AddComponentParameter(379, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _permissionKeyword = v));
            builder.AddComponentParameter(380, "ValueExpression", (Expression<Func<string>>)(() => _permissionKeyword));
            builder.CloseComponent();

            // A group is kept if any of its rows matches the keyword in group name, category
            // description or display name, ignoring case. The whole group is then shown, not only
            // the matching rows: for example, a keyword matching one row of a five-row group shows
            // all five. Distinct keeps groups in first-seen order from the reflection scan.
            var groups = _perms
                .Where(x => x.Group.Contains(_permissionKeyword, StringComparison.InvariantCultureIgnoreCase)
                    || x.Description.Contains(_permissionKeyword, StringComparison.InvariantCultureIgnoreCase)
                    || x.ClaimDisplayName.Contains(_permissionKeyword, StringComparison.InvariantCultureIgnoreCase))
                .Select(x => x.Group)
                .Distinct()
                .ToList();

            foreach (string group in groups)
            {
                // Takes every row of the group, whether or not that row matched the keyword.
                List<PermissionModel> unitPerms = _perms.Where(x => x.Group == group).ToList();

                builder.OpenComponent<HxCard>(381);
                builder.AddComponentParameter(382, "CssClass", "");
                builder.AddComponentParameter(383, "style", "margin-top: 8px;");
                builder.AddAttribute(384, "BodyTemplate", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenElement(385, "p");
                    cardBuilder.AddAttribute(386, "class", "text-muted small");
                    cardBuilder.AddContent(387, group);
                    cardBuilder.CloseElement();
                    cardBuilder.OpenComponent<HxCheckboxList<string, PermissionModel>>(389);
                    cardBuilder.AddComponentParameter(390, "ItemTextSelector", (Func<PermissionModel, string>)(item => item.ClaimDisplayName));
                    cardBuilder.AddComponentParameter(391, "ItemValueSelector", (Func<PermissionModel, string>)(item => item.ClaimValue));
                    cardBuilder.AddComponentParameter(392, "Data", (IEnumerable<PermissionModel>)unitPerms);
                    // Every group's checkbox list binds to the same UserEditModel.Permissions, and
                    // each change replaces the model's list with the one the control reports.
                    cardBuilder.AddComponentParameter(393, "Value", UserEditModel.Permissions);
                    cardBuilder.AddComponentParameter(394, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, v => UserEditModel.Permissions = v));
                    cardBuilder.AddComponentParameter(395, "ValueExpression", (Expression<Func<List<string>>>)(() => UserEditModel.Permissions));
                    cardBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Single select that links the user to a DevOps account. _devOpsUsers is only filled when
        /// DevOps is enabled, which is also the only case in which this tab is built.
        /// </summary>
        private void BuildDevOps(RenderTreeBuilder builder)
        {
            builder.OpenElement(401, "div");
            builder.AddAttribute(402, "class", "row");
            builder.OpenElement(403, "div");
            builder.AddAttribute(404, "class", "col-md-6");
            builder.OpenElement(405, "div");
            builder.AddAttribute(406, "class", "col-12");
            builder.OpenComponent<HxSelect<string, DropdownItem>>(407);
            builder.AddComponentParameter(408, "Label", "DevOps User Account");
            builder.AddComponentParameter(409, "Data", _devOpsUsers);
            builder.AddComponentParameter(410, "AutoSort", false);
            builder.AddComponentParameter(411, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(412, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(413, "Nullable", true);
            builder.AddComponentParameter(414, "NullText", "Select an User...");
            builder.AddComponentParameter(415, "NullDataText", "Loading...");
            builder.AddComponentParameter(416, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(417, "Value", UserEditModel.DevOpsUserId);
            builder.AddComponentParameter(418, "ValueChanged", EventCallback.Factory.Create<string>(this, v => UserEditModel.DevOpsUserId = v));
            builder.AddComponentParameter(419, "ValueExpression", (Expression<Func<string>>)(() => UserEditModel.DevOpsUserId));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Footer buttons, right-aligned, with Delete pushed to the left edge by a flex-fill
        /// spacer.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(425, "div");
            builder.AddAttribute(426, "style", "display:flex; width:100%; flex-direction:row; justify-content:flex-end; gap:5px;");

            // Delete is offered only for saved users, detected by a non-blank Id.
            if (!string.IsNullOrWhiteSpace(UserEditModel.Id))
            {
                builder.OpenComponent<HxButton>(427);
                builder.AddComponentParameter(428, "Text", "Delete");
                builder.AddComponentParameter(429, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
                builder.AddComponentParameter(430, "Color", ThemeColor.Danger);
                builder.AddComponentParameter(431, "Outline", true);
                builder.CloseComponent();
            }

            builder.AddMarkupContent(432, "<div class=\"flex-fill\"></div>");

            builder.OpenComponent<HxButton>(433);
            builder.AddComponentParameter(434, "Color", ThemeColor.Secondary);
            builder.AddComponentParameter(435, "Text", IsNew ? "Cancel" : "Close");
            builder.AddComponentParameter(436, "CssClass", "");
            builder.AddComponentParameter(437, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCloseClick));
            builder.CloseComponent();

            builder.OpenComponent<HxButton>(439);
            builder.AddComponentParameter(440, "Text", "Save & Email");
            builder.AddComponentParameter(441, "Outline", true);
            builder.AddComponentParameter(442, "CssClass", "");
            builder.AddComponentParameter(443, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(444, "Spinner", _resettingPassword);
            // Save & Email needs an email address and Save & Text a phone number; both run Save
            // before sending their request.
            builder.AddComponentParameter(445, "Enabled", !string.IsNullOrWhiteSpace(UserEditModel.Email));
            builder.AddComponentParameter(446, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendPasswordResetAsync));
            builder.CloseComponent();

            builder.OpenComponent<HxButton>(448);
            builder.AddComponentParameter(449, "Text", "Save & Text");
            builder.AddComponentParameter(450, "CssClass", "");
            builder.AddComponentParameter(451, "Outline", true);
            builder.AddComponentParameter(452, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(453, "Spinner", _resettingPassword);
            builder.AddComponentParameter(454, "Enabled", !string.IsNullOrWhiteSpace(UserEditModel.PhoneNumber));
            builder.AddComponentParameter(455, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UserActivationTextAsync));
            builder.CloseComponent();

            // Submits the EditForm with Id UserForm from outside it, so validation runs and
            // OnValidSubmit saves.
            builder.OpenComponent<HxSubmit>(457);
            builder.AddComponentParameter(458, "Text", "Save");
            builder.AddComponentParameter(459, "CssClass", "");
            builder.AddComponentParameter(460, "Spinner", _saving);
            builder.AddComponentParameter(461, "FormId", "UserForm");
            builder.AddComponentParameter(462, "Color", ThemeColor.Primary);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Adds a labelled text input using seven sequence numbers, base to base+6; callers space
        /// their bases ten apart.
        /// </summary>
        private void AddTextInput(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<HxInputText>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(sequence + 3, "ValidationMessageMode", ValidationMessageMode.Regular);
            builder.AddComponentParameter(sequence + 4, "Value", value);
            builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(sequence + 6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Account-type select in a half-width column using sequence numbers base to base+15. Its
        /// ValueChanged goes to AccountTypeChanged, so picking a type also rebuilds the permission
        /// tab.
        /// </summary>
        private void AddAccountTypeSelect(RenderTreeBuilder builder, int sequence, IEnumerable<DropdownItem> accountTypes)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-md-6");
            builder.OpenComponent<HxSelect<string, DropdownItem>>(sequence + 2);
            builder.AddComponentParameter(sequence + 3, "Label", "Account Type");
            builder.AddComponentParameter(sequence + 4, "Data", accountTypes);
            builder.AddComponentParameter(sequence + 5, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(sequence + 6, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(sequence + 7, "AutoSort", false);
            builder.AddComponentParameter(sequence + 8, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(sequence + 9, "ValidationMessageMode", ValidationMessageMode.Regular);
            builder.AddComponentParameter(sequence + 10, "Value", UserEditModel.AccountType);
            builder.AddComponentParameter(sequence + 11, "ValueExpression", (Expression<Func<string>>)(() => UserEditModel.AccountType));
            builder.AddComponentParameter(sequence + 12, "ValueChanged", EventCallback.Factory.Create<string>(this, AccountTypeChanged));
            builder.AddComponentParameter(sequence + 13, "Nullable", true);
            builder.AddComponentParameter(sequence + 14, "NullText", "Select...");
            builder.AddComponentParameter(sequence + 15, "NullDataText", "Loading...");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Birthday date input limited from 1 January 1900 to today, with today read at each
        /// render; it uses base to base+10.
        /// </summary>
        private void AddBirthdayInput(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-md-3");
            builder.OpenComponent<HxInputDate<DateTime?>>(sequence + 2);
            builder.AddComponentParameter(sequence + 3, "Label", "Birthday");
            builder.AddComponentParameter(sequence + 4, "MinDate", (DateTime?)new DateTime(1900, 1, 1));
            builder.AddComponentParameter(sequence + 5, "MaxDate", (DateTime?)DateTime.Today);
            builder.AddComponentParameter(sequence + 6, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(sequence + 7, "ValidationMessageMode", ValidationMessageMode.Regular);
            builder.AddComponentParameter(sequence + 8, "Value", UserEditModel.DateBirthdayLocal);
            builder.AddComponentParameter(sequence + 9, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, v => UserEditModel.DateBirthdayLocal = v));
            builder.AddComponentParameter(sequence + 10, "ValueExpression", (Expression<Func<DateTime?>>)(() => UserEditModel.DateBirthdayLocal));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Active switch in a quarter-width column with a 36px top margin. It uses base to base+3
        /// itself and base+4 to base+11 through AddSwitch.
        /// </summary>
        private void AddActiveSwitch(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-md-3");
            builder.OpenElement(sequence + 2, "div");
            builder.AddAttribute(sequence + 3, "style", "margin-top: 36px;");
            AddSwitch(builder, sequence + 4, "Active", UserEditModel.IsActive, v => UserEditModel.IsActive = v, () => UserEditModel.IsActive);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Switch bound through the given setter and expression; it uses sequence numbers base to
        /// base+7.
        /// </summary>
        private void AddSwitch(RenderTreeBuilder builder, int sequence, string text, bool value, Action<bool> valueChanged, Expression<Func<bool>> valueExpression)
        {
            builder.OpenComponent<HxSwitch>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", text);
            builder.AddComponentParameter(sequence + 2, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(sequence + 3, "TextCssClass", "small text-muted");
            builder.AddComponentParameter(sequence + 4, "ValidationMessageMode", ValidationMessageMode.Regular);
            builder.AddComponentParameter(sequence + 5, "Value", value);
            builder.AddComponentParameter(sequence + 6, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
            builder.AddComponentParameter(sequence + 7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// One allow-all switch plus a multi-select of specific ids; the multi-select is disabled
        /// while the switch is on. It uses base to base+21 and skips base+8. Example with base 330:
        /// the column div takes 330 and 331, the switch 332 to 337 and the multi-select 339 to 351.
        /// </summary>
        private void AddAllowedList(RenderTreeBuilder builder, int sequence, string switchText,
            bool allowAll, Action<bool> allowAllChanged, Expression<Func<bool>> allowAllExpression,
            List<DropdownItem> data, string emptyText, string label,
            List<string> allowedIds, Action<List<string>> allowedIdsChanged, Expression<Func<List<string>>> allowedIdsExpression)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-12");

            builder.OpenComponent<HxSwitch>(sequence + 2);
            builder.AddComponentParameter(sequence + 3, "Text", switchText);
            builder.AddComponentParameter(sequence + 4, "CssClass", "text-muted small");
            builder.AddComponentParameter(sequence + 5, "Value", allowAll);
            builder.AddComponentParameter(sequence + 6, "ValueChanged", EventCallback.Factory.Create<bool>(this, allowAllChanged));
            builder.AddComponentParameter(sequence + 7, "ValueExpression", allowAllExpression);
            builder.CloseComponent();

            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(sequence + 9);
            builder.AddComponentParameter(sequence + 10, "Data", (IEnumerable<DropdownItem>)data);
            builder.AddComponentParameter(sequence + 11, "AutoSort", false);
            builder.AddComponentParameter(sequence + 12, "Enabled", !allowAll);
            builder.AddComponentParameter(sequence + 13, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(sequence + 14, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(sequence + 15, "EmptyText", emptyText);
            builder.AddComponentParameter(sequence + 16, "NullDataText", "Loading...");
            builder.AddComponentParameter(sequence + 17, "Label", label);
            builder.AddComponentParameter(sequence + 18, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(sequence + 19, "Value", allowedIds);
            builder.AddComponentParameter(sequence + 20, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, allowedIdsChanged));
            builder.AddComponentParameter(sequence + 21, "ValueExpression", allowedIdsExpression);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Render-mode attribute applied to the component itself: interactive WebAssembly with
        /// prerender set to false.
        /// </summary>
        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
