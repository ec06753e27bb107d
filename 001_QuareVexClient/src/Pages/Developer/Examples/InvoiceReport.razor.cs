/*
 * Hosts a report viewer page for the invoice named in the route, and on initialization stores the
 * app's base URI as Base64 text in urlParam.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using System.Text;
using Telerik.ReportViewer.Blazor;

namespace QuareVex.Client.Pages.Developer.Examples
{
    [Layout(typeof(MainLayout))]
    [Route("/Developer/Examples/InvoiceReport/{invoiceId}")]
    public partial class InvoiceReport : ComponentBase
    {
        private ReportViewer rptViewer;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        private StateContainer StateContainer { get; set; } = default!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = default!;

        /// <summary>
        /// Bound from the {invoiceId} route segment; Blazor matches route templates
        /// case-insensitively.
        /// </summary>
        [Parameter]
        public string InvoiceId { get; set; }

        private string urlParam;


        protected override void OnInitialized()
        {
            // The URI is taken as UTF-8 bytes, then Base64-encoded, so it becomes plain ASCII
            // text; for example, the bytes of "ab" encode to "YWI=".
            string urlText = NavigationManager.BaseUri;
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(urlText);
            urlParam = Convert.ToBase64String(utf8Bytes);
        }
    }
}
