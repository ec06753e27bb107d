// Stand-in for the QuareVex server (host): one hub mapped at every /…hub path the client connects to; it relays AddToGroup and the messages clients send to their group.
using Microsoft.AspNetCore.SignalR;
using QuareVex.Shared.Extensions;

namespace QuareVex.Server;

public class RelayHub : Hub
{
    public static readonly string[] Paths = ["/tickethub", "/releasehub", "/discussionhub", "/devopshub", "/examplehub", "/storyhub", "/billinghub", "/projectplannerhub", "/sprintreviewhub"];

    // Groups are kept apart per hub path, since one hub class serves them all.
    private string Group(string? name) => $"{Context.GetHttpContext()?.Request.Path}:{name}";

    private string TenantGroup => Group(Context.User?.GetTenantId());

    public override Task OnConnectedAsync() => Groups.AddToGroupAsync(Context.ConnectionId, TenantGroup);

    public Task AddToGroup(string group) => Groups.AddToGroupAsync(Context.ConnectionId, Group(group));

    public Task SendMessage(string message) => Clients.Group(TenantGroup).SendAsync("TenantCount", message);

    public Task SendTaskUpdate(string taskId) => Clients.Group(TenantGroup).SendAsync("TaskUpdateReceived", taskId);
}
