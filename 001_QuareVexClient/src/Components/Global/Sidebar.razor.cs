/*
 * Runs the application sidebar. On initialization it subscribes to StateContainer events and
 * navigation changes. It then loads the current sprint, DevOps flag, active release count,
 * sick-day summary and unviewed project post count at the same time, while opening SignalR hubs
 * for tickets, releases and discussions. Each hub joins a group identified by the user's TenantId
 * claim, and server pushes refresh the matching counter and re-render the component. DisposeAsync
 * disposes whichever hub connections were built.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using QuareVex.Shared.Enums;
using QuareVex.Client.Components.Notifications;
using QuareVex.Client.Services.Api.Dashboard;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Client.SignalR;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Models.Customers.Tickets;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Tickets;
using QuareVex.Client.Extensions;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Models.Projects;
using QuareVex.Client.Services.Api.Projects;
using Microsoft.AspNetCore.Http.Connections.Client;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace QuareVex.Client.Components.Global
{
    public partial class Sidebar : ComponentBase, IAsyncDisposable
    {
        [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JsInterop { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private DashboardService DashboardService { get; set; }
        [Inject] private UtilitiesService UtilitiesService { get; set; }
        [Inject] private EmployeeService EmployeeService { get; set; }
        [Inject] private CustomerTicketService CustomerTicketService { get; set; }
        [Inject] private TicketService TicketService { get; set; }
        [Inject] private DevOpsService DevOpsService { get; set; }
        [Inject] private SprintService SprintService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }
        /// <summary>
        /// A cascading task rather than a resolved state; InitializeConnections awaits it once and
        /// hands the result to all three hub initializers.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
        private CreateSupportRequestModal _supportRequestModal;
        private PermissionDeniedModal _permissionDeniedModal;
        public NotificationsOffcanvas NotificationsOffcanvas;
        private Sprint _currentSprint;
        private HxSidebar _sidebar;
        private bool _isDevOpsEnabled = false;
        /// <summary>
        /// Starts true and is cleared only in OnInitializedAsync after LoadData returns, whether or
        /// not the individual loads succeeded.
        /// </summary>
        private bool _isLoading = true;
        private int _notificationCount = 0;
        private int _companyUnreadTicketsCount = 0;
        private int _customerUnreadTicketsCount = 0;
        /// <summary>
        /// Kept as the string DashboardService returns; it shows "0" until the first load or a
        /// RefreshReleaseCount push replaces it.
        /// </summary>
        private string _releaseCount = "0";
        /// <summary>
        /// Stays null until LoadSickDays formats it as used over allowed, e.g. 3 days taken of 10
        /// paid gives "3 / 10".
        /// </summary>
        private string _SickDayText = null;
        /// <summary>
        /// Nullable so that "not loaded yet" (null) can be told apart from a real count of zero.
        /// </summary>
        private int? _postCount = null;
        private HubConnection _ticketHubConnection;
        private HubConnection _releaseHubConnection;
        private HubConnection _discussionHubConnection;
        /// <summary>
        /// Base-relative path of the current page, first set in OnInitializedAsync and updated on
        /// each LocationChanged.
        /// </summary>
        private string currentUrl;
        /// <summary>
        /// These flags are false while a connection is null or in any state other than Connected,
        /// e.g. during an automatic reconnect.
        /// </summary>
        public bool IsTicketHubConnected =>
            _ticketHubConnection?.State == HubConnectionState.Connected;
        public bool IsReleaseHubConnected =>
            _releaseHubConnection?.State == HubConnectionState.Connected;
        public bool IsDiscussionHubConnected =>
            _discussionHubConnection?.State == HubConnectionState.Connected;
        /// <summary>
        /// The counter lives on the shared StateContainer, so it keeps counting across every render
        /// of this component, and each render logs its total to the console.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            StateContainer.RenderCount++;
            Console.WriteLine($"---Sidebar render count: {StateContainer.RenderCount}");
        }

        private async Task LoadData()
        {
            // All six loads run concurrently; a failure in any one is logged so the others still
            // show their data and OnInitializedAsync still clears _isLoading.
            try
            {
                await Task.WhenAll(
                    LoadCurrentSprint(),
                    LoadDevOpsEnabled(),
                    LoadReleaseCount(),
                    LoadSickDays(),
                    LoadUnviewedPostCount(),
                    InitializeConnections()
                );
            }
            catch (Exception ex)
            {
                Console.WriteLine($"---Sidebar load failed: {ex.Message}");
            }
        }

        private async Task LoadCurrentSprint()
        {
            this._currentSprint = await this.SprintService.GetCurrentSprint();
        }

        private async Task LoadDevOpsEnabled()
        {
            this._isDevOpsEnabled = await this.DevOpsService.IsEnabled();
        }

        private async Task LoadReleaseCount()
        {
            this._releaseCount = await this.DashboardService.GetTotalActiveReleases();
        }

        private async Task LoadSickDays()
        {
            var sickDays = await this.EmployeeService.GetUsersSickDays();
            // A null result from GetUsersSickDays would throw here; LoadData's catch logs that
            // exception.
            this._SickDayText = $"{sickDays.SickDaysYTD} / {sickDays.PaidSickDaysPerYear}";
        }

        /// <summary>
        /// Waits for the authentication state before opening the three hubs together; each
        /// initializer builds and starts its own connection.
        /// </summary>
        private async Task InitializeConnections()
        {
            var authState = await AuthState;
            await Task.WhenAll(
                InitializeTicketConnection(authState),
                InitializeReleaseHubConnection(authState),
                InitializeDiscussionHubConnection(authState)
            );
        }

        private async Task LoadUnviewedPostCount()
        {
            int count = await ProjectService.GetUnviewedProjectPostCount();
            _postCount = count;
        }

        /// <summary>
        /// Which listener is registered depends on the account type claim. Company users take the
        /// pushed count as the value, while customer users treat the push as a signal to re-fetch
        /// their own count.
        /// </summary>
        private async Task InitializeTicketConnection(AuthenticationState authState)
        {
            if (authState.User.HasAccountType("Company User"))
            {
                // The hub's HTTP requests go through IncludeRequestCredentialsMessageHandler,
                // which wraps the default inner handler.
                this._ticketHubConnection = new HubConnectionBuilder()
                    .WithUrl(this.NavigationManager.ToAbsoluteUri("/tickethub"), (options) =>
                    {
                        options.HttpMessageHandlerFactory = (innerHandler) =>
                        {
                            return new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
                        };
                    })
                    .WithAutomaticReconnect()
                    .Build();
                // SignalR invokes handlers outside the renderer's context, so StateHasChanged is
                // marshalled through InvokeAsync.
                this._ticketHubConnection.On<int>("CompanyUnreadTicketCount", (ticketCount) =>
                {
                    _companyUnreadTicketsCount = ticketCount;
                    InvokeAsync(StateHasChanged);
                });

                // The connection must be started before SendAsync; sending on a connection that is
                // not started throws.
                await this._ticketHubConnection.StartAsync();

                if (this._ticketHubConnection != null)
                {
                    // Joins the server group named by the TenantId claim value, so broadcasts sent
                    // to that group reach this connection.
                    await this._ticketHubConnection.SendAsync("AddToGroup", authState.User.Claims.GetValue("TenantId"));
                }

                // Seeds the count over REST after subscribing, so a value shows before the first
                // push arrives; the filter model is left at its defaults.
                this._companyUnreadTicketsCount = (await this.TicketService.GetTicketStatusCount(new TicketGridFilterModel()))
                    .UnreadTicketCount;
            }

            if (authState.User.HasAccountType("Customer User"))
            {
                this._ticketHubConnection = new HubConnectionBuilder()
                    .WithUrl(this.NavigationManager.ToAbsoluteUri("/tickethub"), (options) =>
                    {
                        options.HttpMessageHandlerFactory = (innerHandler) =>
                        {
                            return new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
                        };
                    })
                    .WithAutomaticReconnect()
                    .Build();
                // The pushed integer is not used; the handler re-fetches the customer count from
                // CustomerTicketService instead.
                this._ticketHubConnection.On<int>("CustomerUnreadTicketCount", async (ticketCount) =>
                {
                    _customerUnreadTicketsCount = (await CustomerTicketService.GetTicketStatusCount(new CustomerTicketGridFilterModel()))
                        .UnreadTicketCount;
                    InvokeAsync(StateHasChanged);
                });

                await this._ticketHubConnection.StartAsync();

                if (this._ticketHubConnection != null)
                {
                    await this._ticketHubConnection.SendAsync("AddToGroup", authState.User.Claims.GetValue("TenantId"));
                }

                // Initial customer count, fetched with a default filter model in the same way as
                // the company branch.
                this._customerUnreadTicketsCount = (await this.CustomerTicketService.GetTicketStatusCount(new CustomerTicketGridFilterModel()))
                    .UnreadTicketCount;
            }
        }

        private async Task InitializeReleaseHubConnection(AuthenticationState authState)
        {
            this._releaseHubConnection = new HubConnectionBuilder()
                .WithUrl(this.NavigationManager.ToAbsoluteUri("/releasehub"), (options) =>
                {
                    options.HttpMessageHandlerFactory = (innerHandler) =>
                    {
                        return new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
                    };
                })
                .WithAutomaticReconnect()
                .Build();
            // The message carries no payload; each signal triggers a fresh call to
            // GetTotalActiveReleases before re-rendering.
            this._releaseHubConnection.On("RefreshReleaseCount", async () =>
            {
                this._releaseCount = await this.DashboardService.GetTotalActiveReleases();
                StateHasChanged();
            });

            await this._releaseHubConnection.StartAsync();

            if (this._releaseHubConnection != null)
            {
                await this._releaseHubConnection.SendAsync("AddToGroup", authState.User.Claims.GetValue("TenantId"));
            }
        }

        private async Task InitializeDiscussionHubConnection(AuthenticationState authState)
        {
            this._discussionHubConnection = new HubConnectionBuilder()
                .WithUrl(this.NavigationManager.ToAbsoluteUri("/discussionhub"), (options) =>
                {
                    options.HttpMessageHandlerFactory = (innerHandler) =>
                    {
                        return new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
                    };
                })
                .WithAutomaticReconnect()
                .Build();
            // The method name is the enum member's name, PostUpdated. The payload model is
            // received, but only the re-fetched unviewed count is stored.
            this._discussionHubConnection.On(nameof(DiscussionPostSignalRActionEnum.PostUpdated), async (ProjectPostSignalRModel actionModel) =>
            {
                int count = await ProjectService.GetUnviewedProjectPostCount();
                _postCount = count;
                StateHasChanged();
            });

            await this._discussionHubConnection.StartAsync();

            if (this._discussionHubConnection != null)
            {
                await this._discussionHubConnection.SendAsync("AddToGroup", authState.User.Claims.GetValue("TenantId"));
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Handlers are attached before LoadData, so events raised while the data is still
            // loading are already handled.
            this.StateContainer.OnShowNotificationsClicked += this.OpenNotifications;
            this.StateContainer.OnNotificationCountChanged += UpdateNotificationLabel;
            // Wrapped in a lambda so the Task-returning modal call fits the event's delegate type.
            this.StateContainer.OnPermissionDenied += async () => await this.ShowPermissionDeniedModal();

            // ToBaseRelativePath removes the app's base URI, leaving only the page path, e.g.
            // "tickets/5".
            this.currentUrl = this.NavigationManager.ToBaseRelativePath(this.NavigationManager.Uri);
            this.NavigationManager.LocationChanged += OnLocationChanged;

            // LoadData catches its own failures, so the loading flag is always cleared and a final
            // render is requested.
            await LoadData();
            _isLoading = false;
            StateHasChanged();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
        }

        private async Task ShowPermissionDeniedModal() => await this._permissionDeniedModal.Show();

        /// <summary>
        /// Declared async void because it is attached as a void-returning event handler. It opens
        /// the offcanvas before loading notifications into it.
        /// </summary>
        private async void OpenNotifications()
        {
            await NotificationsOffcanvas.ShowOffcanvas();
            await NotificationsOffcanvas.LoadNotifications();
        }

        private void UpdateNotificationLabel()
        {
            // Re-renders only when the shared count has actually changed from its previous value,
            // so repeated events with the same count cause no render.
            if (StateContainer.NotificationCount != StateContainer.OldNotificationCount)
            {
                this._notificationCount = StateContainer.NotificationCount;
                StateHasChanged();
            }
        }

        private void OnLocationChanged(object sender, LocationChangedEventArgs e)
        {
            // Stores the new base-relative path and re-renders so the markup can reflect the page
            // just navigated to.
            this.currentUrl = this.NavigationManager.ToBaseRelativePath(e.Location);
            StateHasChanged();
        }

        private async Task RefreshUserClaims()
        {
            // Sends the current URI with the refresh request. Only a 200 OK response counts as
            // success; any other status shows an error and leaves the page as it is.
            var response = await this.UtilitiesService.RefreshUserClaims(NavigationManager.Uri);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                this.MessengerService.AddInformation("User permissions refreshed");
                // A forced reload fetches the page again from the server instead of navigating
                // inside the client, so the refreshed permissions apply.
                NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true);
            }
            else
            {
                this.MessengerService.AddError("Failed to refresh user permissions");
            }
        }

        private string GetProfilePictureUrl(AuthenticationState auth)
        {
            string profileImageUrl = auth.User.Claims.GetValue("ProfileImageUrl");
            // An empty or whitespace claim falls back to the placeholder image; otherwise the
            // ExtraSmall size variant of the stored URL is requested.
            return string.IsNullOrWhiteSpace(profileImageUrl)
                ? "/images/user_placeholder.png"
                : profileImageUrl.ToFileServiceSize(FileServiceImageSizeExtensions.ImageSizes.ExtraSmall);
        }

        /// <summary>
        /// Prefers the FullName claim and falls back to the standard name claim type when GetValue
        /// yields null for it.
        /// </summary>
        private string GetProfileName(AuthenticationState auth) =>
            auth.User.Claims.GetValue("FullName") ??
            auth.User.Claims.GetValue(ClaimTypes.Name);

        /// <summary>
        /// Uses the identity name as the displayed email, with "not found" when either the identity
        /// or its name is null.
        /// </summary>
        private string GetProfileEmail(AuthenticationState auth) =>
            auth.User.Identity?.Name ?? "not found";

        /// <summary>
        /// Removes the notification and navigation handlers from the long-lived StateContainer and
        /// NavigationManager, so they no longer call into this component.
        /// </summary>
        public void Dispose()
        {
            this.StateContainer.OnShowNotificationsClicked -= this.OpenNotifications;
            this.NavigationManager.LocationChanged -= OnLocationChanged;
        }

        /// <summary>
        /// Each hub field is checked separately, because a connection may never have been built,
        /// e.g. the ticket hub for a user with neither account type.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (this._ticketHubConnection != null)
            {
                await this._ticketHubConnection.DisposeAsync();
            }

            if (this._releaseHubConnection != null)
            {
                await this._releaseHubConnection.DisposeAsync();
            }

            if (this._discussionHubConnection != null)
            {
                await this._discussionHubConnection.DisposeAsync();
            }
        }
    }
}
