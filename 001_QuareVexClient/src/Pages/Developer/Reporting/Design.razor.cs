/*
 * Code-behind for the /developer/reporting/design page, rendered in MainLayout, with no logic of
 * its own beyond receiving a StateContainer and a nullable IAuthorizationService by injection.
 */
using QuareVex.Client.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Enums;
using QuareVex.Client.Services;
using Microsoft.AspNetCore.Components.Authorization;

namespace QuareVex.Client.Pages.Developer.Reporting
{
    [Layout(typeof(MainLayout))]
    [Route("/developer/reporting/design")]
    public partial class Design : ComponentBase
    {
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService? AuthService { get; set; }
    }
}
