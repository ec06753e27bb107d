/*
 * Code-behind for a component that renders an EX_Policy. The policy comes from the parent as a
 * parameter, and the framework injects StateContainer and the authorization service.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Shared.Entities.Examples;

namespace QuareVex.Client.Components.Examples;

public partial class PolicyComponent
{
    [Parameter]
    public EX_Policy Policy { get; set; } = null!;
    [Inject]
    private StateContainer StateContainer { get; set; } = null!;
    [Inject]
    IAuthorizationService AuthService { get; set; } = null!;
}
