/*
 * Code-behind for a component for one EX_TaskModel. The parent supplies the task and an edit
 * callback, and the framework injects StateContainer and the authorization service.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Shared.Models.Examples;

namespace QuareVex.Client.Components.Examples;

public partial class TaskComponent
{
    [Parameter]
    public EX_TaskModel ExTaskModel { get; set; } = null!;
    [Parameter]
    public EventCallback OnEditClick { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; } = null!;
    [Inject]
    IAuthorizationService AuthService { get; set; } = null!;
}
