/*
 * Code-behind for the /developer/reporting/viewreport page in MainLayout; it takes an InvoiceId
 * parameter, receives StateContainer and IAuthorizationService by injection, and keeps a
 * ReportViewer reference field.
 */
using QuareVex.Client.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Enums;
using QuareVex.Client.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Telerik.ReportViewer.Blazor;

namespace QuareVex.Client.Pages.Developer.Reporting
{
    [Layout(typeof(MainLayout))]
    [Route("/developer/reporting/viewreport")]
    public partial class ViewReport : ComponentBase
    {
        /// <summary>
        /// The route template has no placeholder, so this value is not filled from the URL path.
        /// </summary>
        [Parameter]
        public string InvoiceId { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService? AuthService { get; set; }

        private ReportViewer rptViewer;
    }
}
