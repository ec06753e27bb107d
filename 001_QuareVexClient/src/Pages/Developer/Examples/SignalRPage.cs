/*
 * Renders a page at /developer/examples/signalr that connects to a SignalR hub and shows the
 * latest tenant count it receives. OnInitializedAsync builds the connection, registers the
 * TenantCount handler, starts the connection and sends one SendMessage call. Each TenantCount
 * message overwrites _tenantCount and queues a re-render, and the alert then shows the new string.
 * DisposeAsync closes the connection when the component is removed.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Developer.Examples
{
    using System;
    using System.Threading.Tasks;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.SignalR.Client;
    using QuareVex.Client.Layouts;
    using QuareVex.Client.SignalR;

    [Layout(typeof(MainLayout)), Route("/developer/examples/signalr"), NoPrerenderRenderMode]
    public class SignalrPage : ComponentBase, IAsyncDisposable
    {
        [Inject] private NavigationManager Navigation { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// The connection is created in OnInitializedAsync and stays null until then. IsConnected
        /// and DisposeAsync both allow for that null.
        /// </summary>
        private HubConnection _hubConnection;

        /// <summary>
        /// When the connection is null, the null-conditional comparison yields false rather than
        /// throwing.
        /// </summary>
        public bool IsConnected =>
            _hubConnection?.State == HubConnectionState.Connected;

        protected override async Task OnInitializedAsync()
        {
            // ToAbsoluteUri resolves "/examplehub" against the app's base address, so the hub is
            // reached on the same origin that served the client.
            _hubConnection = new HubConnectionBuilder()
                .WithUrl(Navigation.ToAbsoluteUri("/examplehub"), options =>
                {
                    // Every HTTP request the connection makes passes through
                    // IncludeRequestCredentialsMessageHandler before it reaches the default inner
                    // handler.
                    options.HttpMessageHandlerFactory = (innerHandler) =>
                    {
                        return new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
                    };
                })
                .WithAutomaticReconnect()
                .Build();

            // The handler is registered before StartAsync, so a TenantCount message sent right
            // after the connection opens is not missed. The hub must send a single string
            // argument.
            _hubConnection.On<string>("TenantCount", (message) =>
            {
                _tenantCount = message;

                // Hub callbacks do not run through the component's event pipeline. InvokeAsync
                // dispatches StateHasChanged onto the renderer so the new count is drawn.
                InvokeAsync(StateHasChanged);
            });

            // If the start fails, the exception leaves OnInitializedAsync and the SendMessage call
            // below is skipped.
            await _hubConnection.StartAsync();

            if (_hubConnection != null)
            {
                // This invokes the hub method named "SendMessage" with one string argument. It
                // completes once the message is sent and does not wait for any result from the
                // hub.
                await _hubConnection.SendAsync("SendMessage", "message to send");
            }
        }

        public async ValueTask DisposeAsync()
        {
            // This guard covers a component disposed before OnInitializedAsync assigned the
            // connection.
            if (_hubConnection is not null)
            {
                // Disposing the connection stops it and ends any further TenantCount callbacks
                // into this component.
                await _hubConnection.DisposeAsync();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenElement(2, "div");
                layout.AddAttribute(3, "class", "row");
                layout.OpenElement(4, "div");
                layout.AddAttribute(5, "class", "col-md");
                layout.OpenComponent<HxBreadcrumb>(6);
                layout.AddComponentParameter(7, "Divider", ">");
                layout.AddAttribute(8, "ChildContent", (RenderFragment)(crumbs =>
                {
                    crumbs.OpenComponent<HxBreadcrumbItem>(9);
                    crumbs.AddComponentParameter(10, "Href", "/developer");
                    crumbs.AddComponentParameter(11, "Text", "Developer");
                    crumbs.CloseComponent();
                    crumbs.AddMarkupContent(12, "\r\n                ");
                    crumbs.OpenComponent<HxBreadcrumbItem>(13);
                    crumbs.AddComponentParameter(14, "Href", "/developer/examples");
                    crumbs.AddComponentParameter(15, "Text", "Examples");
                    crumbs.CloseComponent();
                    crumbs.AddMarkupContent(16, "\r\n                ");
                    crumbs.OpenComponent<HxBreadcrumbItem>(17);
                    crumbs.AddComponentParameter(18, "Href", "#");
                    crumbs.AddComponentParameter(19, "Text", "Signalr");
                    crumbs.AddComponentParameter(20, "Active", true);
                    crumbs.CloseComponent();
                }));
                layout.CloseComponent();
                layout.CloseElement();
                layout.CloseElement();
                layout.AddMarkupContent(21, "\r\n    ");
                layout.AddMarkupContent(22, "<div class=\"row\"><div class=\"col-md\"><h4>Signalr Examples</h4>\r\n            <p></p></div></div>\r\n\r\n    ");
                layout.OpenElement(23, "div");
                layout.AddAttribute(24, "class", "row");
                layout.AddAttribute(25, "style", "margin-top: 10px;");
                layout.OpenElement(26, "div");
                layout.AddAttribute(27, "class", "col-md");
                layout.OpenComponent<HxAlert>(28);
                layout.AddComponentParameter(29, "Color", ThemeColor.Info);
                layout.AddComponentParameter(30, "CssClass", "bg-white");
                layout.AddAttribute(31, "ChildContent", (RenderFragment)(alert =>
                {
                    // The alert's heading is fixed markup, and only the div below it changes
                    // between renders.
                    alert.AddMarkupContent(32, "<h5>Tenant Count</h5>\r\n\r\n                ");
                    alert.OpenElement(33, "div");
                    // The count starts as an empty string, so the div stays empty until the first
                    // TenantCount message arrives.
                    alert.AddContent(34, _tenantCount);
                    alert.CloseElement();
                }));
                layout.CloseComponent();
                layout.CloseElement();
                layout.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// This field holds the raw text of the most recent TenantCount message and is replaced
        /// whole on each message.
        /// </summary>
        private string _tenantCount = "";

        private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Prerender is set to false, so the hub connection is built only once, in the browser,
            /// and no server pass opens a second one.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
