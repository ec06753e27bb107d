/*
 * Code-behind for a daily standup Blazor page: the runtime injects the API, messaging, state and
 * authorization services it uses, and when the page is torn down it releases its SignalR hub
 * connection.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Client.Services.Api.Users;

namespace QuareVex.Client.Pages.Storyboard;

public partial class DailyStandup : IAsyncDisposable
{
    /// <summary>
    /// The null! initializers only quiet nullable warnings; Blazor assigns these properties after
    /// construction and before lifecycle methods run, so they cannot be used in a constructor.
    /// </summary>
    [Inject] private UserService UserService { get; set; } = null!;
    [Inject] private StoryboardService StoryboardService { get; set; } = null!;
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] private EmployeeTaskService EmployeeTaskService { get; set; } = null!;
    [Inject] private ProjectService ProjectService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private ClientService ClientService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    public async ValueTask DisposeAsync()
    {
        // The connection field can be null here, so it is disposed only when set; awaiting
        // DisposeAsync stops the hub connection before the page goes away.
        if (_hubConnection is not null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
}
