// Stand-in for the QuareVex server (host): the notifications the server sends when a client, project, ticket or QuickBooks invoice is created, kept as unread UserNotification records of each other user of the tenant who may see it.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.UserNotifications;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>A create the convention answers, notified.</summary>
    private static IResult Created(Req r, string collection, string actionType)
    {
        var result = Convention(r);
        if (r.Store.Find(collection, r.Id) is { } record)
            Notify(r, record, actionType);
        return result;
    }

    /// <summary>The new record's notification, naming it and its creator, for each other active user of the tenant who may see it: the company users of any record, a customer user of its client's projects, tickets and invoices; each gets the url of the record's page on its side.</summary>
    private static void Notify(Req r, JsonObject record, string actionType)
    {
        var id = Store.Id(record);
        var (name, companyUrl, customerUrl) = actionType switch
        {
            ActionTypes.Clients => (Store.NameOf(record), "/clients", null),
            ActionTypes.Projects => (Store.NameOf(record), $"/projects/edit/{id}", $"/customer/projects/{id}"),
            ActionTypes.Tickets => ($"#{record["ticketNumber"]} {Store.NameOf(record)}", $"/tickets/{id}", $"/customer/tickets/{id}"),
            _ => (Str(record["docNumber"]), $"/billing/invoices/{record["docNumber"]}", "/customer/invoices")
        };
        var clientId = ClientOfRecord(r.Store, record);
        var customerUsers = r.Store["User"].Where(u => clientId != null && Str(u["clientId"]) == clientId && u["isActive"]?.GetValueKind() != JsonValueKind.False);
        foreach (var user in CompanyUserRecords(r.Store).Concat(customerUsers).Where(u => Str(u["tenantId"]) == r.TenantId && Store.Id(u) != r.UserId).ToList())
            r.Store.Save("UserNotification", new JsonObject(Store.NodeOptions)
            {
                ["userId"] = Store.Id(user), ["actionType"] = actionType, ["isRead"] = false, ["url"] = Str(user["clientId"]) == null ? companyUrl : customerUrl,
                ["message"] = $"{r.Store.NameOf("User", r.UserId)} created the {Singular(actionType).ToLowerInvariant()} {name}."
            }, r.UserId, r.TenantId);
    }
}
