// Stand-in for the QuareVex server (host): one hub mapped at every /…hub path the client connects to; it relays AddToGroup and the messages clients send to their group (a task update to the others in it); SendMessage answers the tenant count.
using Microsoft.AspNetCore.SignalR;
using QuareVex.Shared.Extensions;

namespace QuareVex.Server;

public class RelayHub(Store store) : Hub
{
    public static readonly string[] Paths = ["/tickethub", "/releasehub", "/discussionhub", "/devopshub", "/examplehub", "/storyhub", "/billinghub", "/projectplannerhub", "/sprintreviewhub"];

    // Groups are kept apart per hub path, since one hub class serves them all.
    private string Group(string? name) => $"{Context.GetHttpContext()?.Request.Path}:{name}";

    private string TenantGroup => Group(Context.User?.GetTenantId());

    public override Task OnConnectedAsync() => Groups.AddToGroupAsync(Context.ConnectionId, TenantGroup);

    public Task AddToGroup(string group) => Groups.AddToGroupAsync(Context.ConnectionId, Group(group));

    // The examples' hub answers with the number of stored tenants.
    public Task SendMessage(string message)
    {
        int count;
        lock (store)
            count = store["Tenant"].Count;
        return Clients.Caller.SendAsync("TenantCount", count.ToString());
    }

    // The sender has its own change already; the tenant's other connections reload the task.
    public Task SendTaskUpdate(string taskId) => Clients.OthersInGroup(TenantGroup).SendAsync("TaskUpdateReceived", taskId);
}
