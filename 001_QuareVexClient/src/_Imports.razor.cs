/*
 * Supplies shared using directives for the client's Razor components and injects the state
 * container and authorization service.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Components;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Components.Notifications;
using QuareVex.Client.Layouts;
using QuareVex.Shared.Config;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using TelerikReportViewer.Blazor.Components;

namespace QuareVex.Client
{
    public partial class _Imports : ComponentBase
    {
        /// <summary>
        /// Inject properties are set by the renderer after construction, so they are still null
        /// inside a constructor.
        /// </summary>
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }
    }
}
