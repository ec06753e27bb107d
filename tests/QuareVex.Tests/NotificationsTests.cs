/*
 * Saves a client, its project and five users that differ by account type, client, activity and
 * tenant. It then creates a ticket on that client and a new client through the client-side
 * services. Finally it reads back the stored UserNotification records by action type and compares
 * the notified user ids, sorted on both sides.
 */
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Constants.UserNotifications;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Tickets;
using Xunit;

namespace QuareVex.Tests;

// A new record notifies each other active user of the tenant who may see it: the company users of any record, a customer user only of its own client's.
public class NotificationsTests : ClientPageContext
{
    [Fact]
    public async Task A_new_ticket_notifies_the_company_users_and_its_clients_users_a_new_client_only_the_company_users()
    {
        // All users but one below are placed in this first stored tenant.
        var tenant = Store["Tenant"][0]["id"]!.ToString();
        var client = Save("Client", """{ "name": "Harbor Foods", "isActive": true }""");
        var project = Save("Project", $$"""{ "name": "Dock Portal", "clientId": "{{client}}", "isActive": true }""");
        var colleague = Save("User", $$"""{ "name": "Nora Vance", "tenantId": "{{tenant}}", "accountTypes": ["Company User"], "isActive": true }""");
        var customer = Save("User", $$"""{ "name": "Hal Harbor", "tenantId": "{{tenant}}", "clientId": "{{client}}", "accountTypes": ["Customer User"], "isActive": true }""");
        // This user, the inactive colleague and the user of another tenant are each expected to
        // receive nothing.
        Save("User", $$"""{ "name": "Other Client User", "tenantId": "{{tenant}}", "clientId": "other", "accountTypes": ["Customer User"], "isActive": true }""");
        Save("User", $$"""{ "name": "Former Colleague", "tenantId": "{{tenant}}", "accountTypes": ["Company User"], "isActive": false }""");
        Save("User", """{ "name": "Other Tenant User", "tenantId": "other", "accountTypes": ["Company User"], "isActive": true }""");

        await Services.GetRequiredService<TicketService>().CreateFromEditModel(new TicketEditModel { Name = "Gate scanner fails", ClientId = client, ProjectId = project, TypeId = "bug" });
        await Services.GetRequiredService<ClientService>().Create(new ClientEditViewModel { Name = "Pier Supply" });

        string[] Notified(string actionType) => Store["UserNotification"].Where(n => n["actionType"]!.ToString() == actionType).Select(n => n["userId"]!.ToString()).Order().ToArray();
        Assert.Equal(new[] { colleague, customer }.Order(), Notified(ActionTypes.Tickets));
        // The new client has no users of its own, so only the active company colleague is
        // notified.
        Assert.Equal([colleague], Notified(ActionTypes.Clients));
    }
}
