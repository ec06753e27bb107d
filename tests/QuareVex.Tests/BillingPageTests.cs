/*
 * Exercises the billing pages against the stored data they read. Most tests first connect
 * QuickBooks with a bearer token call, create a QuickBooks customer and link a client record to
 * it. Only then do they make billables, because invoicing runs through that customer. Records are
 * written either through the client services or straight into the store with Save. The pages are
 * rendered afterwards, so their first load sees those records. BillingSupportTests needs the
 * billing hub connection, and QuickbooksModelsTests checks the invoice and batch response models
 * with no page at all.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Billing;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Server;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Quickbooks;
using Xunit;

namespace QuareVex.Tests;

// Billables made through the billables service, invoiced as a batch, show as one invoice of their sum on the invoices page.
public class BillingPageTests : ClientPageContext
{
    [Fact]
    public async Task Batch_invoice_of_two_billables_is_listed_for_their_sum()
    {
        // The server-side Store, taken from the host's services, so the records saved here are
        // what the API answers with.
        var store = Host.Services.GetRequiredService<Store>();
        var quickbooks = Services.GetRequiredService<QuickbooksService>();
        // Connects QuickBooks first, because the customer and invoice calls below come after it.
        await quickbooks.GetBearerToken(new QuickbooksCallbackModel { Code = "code", RealmId = "realm" });
        await quickbooks.CreateCustomer(new QuickbooksCustomerEditModel { CompanyName = "Acme Corp", GivenName = "Ann", FamilyName = "Lee" });
        // The one stored QuickBooks customer's id; Single throws unless the create call stored
        // exactly one.
        var customerId = Store.Id(store["QuickbooksCustomer"].Single());
        var client = store.Save("Client", new JsonObject { ["name"] = "Acme", ["quickbooksCustomerId"] = customerId }, null, null);
        var billables = Services.GetRequiredService<BillablesService>();
        // Creates a billable through the service and reads the created Billable back from the
        // response to get its id.
        async Task<string> Add(string name, decimal rate, decimal hours) =>
            (await (await billables.CreateBillable(new BillableEditModel { Name = name, ClientId = Store.Id(client), Rate = rate, Quantity = hours })).Content.ReadFromJsonAsync<Billable>())!.Id;
        // Rate times quantity gives 150 × 10 = 1500 plus 300 × 1 = 300, so the batch should total
        // 1800.
        var ids = new List<string> { await Add("Design work", 150, 10), await Add("Hosting", 300, 1) };

        Assert.True((await quickbooks.CreateBatchInvoicesFromBillables(ids, false, false)).IsSuccessStatusCode);
        var page = Render<Invoices>();

        page.WaitForAssertion(() => Assert.Contains("Acme Corp", page.Find("table tbody tr").TextContent), TimeSpan.FromSeconds(10));
        // Both billables went into one batch invoice, so only a single row is listed.
        Assert.Single(page.FindAll("table tbody tr"));
        // The total is written in the current culture's currency format, the same way the page
        // shows it.
        Assert.Contains(1800m.ToString("C"), page.Find("table tbody tr").TextContent);
    }

    [Fact]
    public async Task Emailing_an_invoice_whose_client_has_no_contact_email_asks_for_an_address()
    {
        var quickbooks = Services.GetRequiredService<QuickbooksService>();
        await quickbooks.GetBearerToken(new QuickbooksCallbackModel { Code = "code", RealmId = "realm" });
        await quickbooks.CreateCustomer(new QuickbooksCustomerEditModel { CompanyName = "Acme Corp", GivenName = "Ann", FamilyName = "Lee" });
        // The double-dollar raw strings keep the JSON braces literal and take values only inside
        // double braces.
        var client = Save("Client", $$"""{"name": "Acme", "quickbooksCustomerId": "{{Store.Id(Store["QuickbooksCustomer"].Single())}}"}""");
        var billable = Save("Billable", $$"""{"name": "Hosting", "clientId": "{{client}}", "rate": 300, "quantity": 1}""");
        Assert.True((await quickbooks.CreateBatchInvoicesFromBillables([billable], false, false)).IsSuccessStatusCode);
        var page = Render<Invoices>();
        page.WaitForAssertion(() => Assert.Contains("Acme Corp", page.Find("table tbody tr").TextContent), TimeSpan.FromSeconds(10));

        // Clicks the envelope icon of the only invoice row to start emailing it.
        await page.InvokeAsync(() => page.Find("table tbody tr i.bi-envelope").ClickAsync(new()));

        // The customer was created without an email address, so the panel reports none found and
        // keeps the Email button disabled.
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Email not found", page.Markup);
            Assert.True(page.FindAll("button").Single(b => b.TextContent.Trim() == "Email").HasAttribute("disabled"));
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Recurring_billable_moved_to_another_client_is_saved_without_the_first_clients_project()
    {
        // Each client gets one project, so switching the client must swap the project list and
        // drop the first client's project.
        var acme = Save("Client", """{"name": "Acme", "isActive": true}""");
        var globex = Save("Client", """{"name": "Globex", "isActive": true}""");
        var portal = Save("Project", $$"""{"name": "Portal", "clientId": "{{acme}}", "isActive": true}""");
        Save("Project", $$"""{"name": "Warehouse", "clientId": "{{globex}}", "isActive": true}""");
        var billable = Save("RecurringBillable", $$"""
            {"memo": "Hosting", "amount": 300, "clientId": "{{acme}}", "projectId": "{{portal}}", "recurranceTypeId": "monthly", "startingSprintId": "s1", "qbItemId": "i1", "qbTermId": "t1"}
            """);
        var editor = Render<RecurringBillableEditOffcanvas>();
        // Finds a select by the trimmed text of its label, looking inside the label's parent
        // element.
        IElement Select(string label) => editor.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!.QuerySelector("select")!;
        // Opens the editor on the stored recurring billable, then waits until its project list
        // includes the billable's project.
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(billable));
        editor.WaitForAssertion(() => Assert.Contains("Portal", Select("Project").TextContent), TimeSpan.FromSeconds(10));

        // Picks the other client by reading that option's value attribute and sending it as a
        // change event.
        await editor.InvokeAsync(() => Select("Client").ChangeAsync(new() { Value = Select("Client").QuerySelectorAll("option").First(o => o.TextContent.Trim() == "Globex").GetAttribute("value") }));
        // The project list now holds the second client's project, which shows the client change
        // reloaded it.
        editor.WaitForAssertion(() => Assert.Contains("Warehouse", Select("Project").TextContent), TimeSpan.FromSeconds(10));
        await editor.InvokeAsync(() => editor.Find("form#editForm").SubmitAsync());

        // The saved record has the new client and no project id, because the first project belongs
        // to the other client.
        editor.WaitForAssertion(() =>
        {
            Assert.Equal(globex, Store.Find("RecurringBillable", billable)!["clientId"]?.ToString());
            Assert.Null(Store.Find("RecurringBillable", billable)!["projectId"]);
        }, TimeSpan.FromSeconds(10));
    }
}

// Of a ticket's story and a plain story of the current sprint, the Support tab lists the ticket's story at its client's rate, and the billing table lists both.
public class BillingSupportTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    // The billables page connects to /billinghub.
    public BillingSupportTests() : base(true)
    {
    }

    [Fact]
    public async Task Support_tab_and_billing_table_list_the_sprints_stories()
    {
        // The sprint runs from a day ago to a week ahead, so it is the current sprint. The s
        // format writes a sortable date and time.
        var sprint = Save("Sprint", $$"""{"name": "2026-1", "start": "{{DateTime.UtcNow.AddDays(-1):s}}", "end": "{{DateTime.UtcNow.AddDays(7):s}}"}""");
        var client = Save("Client", """{"name": "Harbor Foods", "hourlyRate": 150}""");
        var ticket = Save("Ticket", """{"name": "Scanner offline"}""");
        // Writes a completed story of the current sprint for the client. JsonSerializer writes a
        // null ticket id as JSON null and any other id as a quoted string.
        string Story(string name, int hours, string? ticketId) => Save("ProjectStory", $$"""
            {"name": "{{name}}", "clientId": "{{client}}", "sprintId": "{{sprint}}", "statusId": "{{ProjectStoryStatusIds.Completed}}", "estimatedHours": {{hours}}, "ticketId": {{JsonSerializer.Serialize(ticketId)}}}
            """);
        // Only this story has a ticket, so only it counts as support work.
        Story("Reset scanners", 3, ticket);
        Story("Dock map", 5, null);

        var billing = Render<QuareVex.Client.Pages.Billing.Index>();
        // The Support tab's count is 1, because the story without a ticket is left out.
        billing.WaitForAssertion(() => Assert.Contains("Support (1)", billing.Find(".nav").TextContent), Wait);
        await billing.InvokeAsync(() => billing.FindAll("button.nav-link").Single(b => b.TextContent.StartsWith("Support")).Click());
        // 3 estimated hours at the client's hourly rate of 150 give 450, shown in the current
        // culture's currency format.
        billing.WaitForAssertion(() => Assert.Contains(450m.ToString("C"), billing.Find(".tab-pane.active tbody tr").TextContent), Wait);
        Assert.Contains("Reset scanners", billing.Find(".tab-pane.active tbody tr").TextContent);
        // The billing table lists both of the sprint's stories, with or without a ticket.
        var table = Render<BillingTable>();
        table.WaitForAssertion(() => Assert.Contains("Dock map", table.Find("table tbody").TextContent), Wait);
        Assert.Contains("Reset scanners", table.Find("table tbody").TextContent);
    }
}

public class QuickbooksModelsTests
{
    [Fact]
    public void Invoice_IsPaidAtZeroBalance_AndOverdueWhenPastDueWithBalance()
    {
        Assert.True(new QuickbooksInvoicesGridViewModel { Balance = 0 }.IsPaid);
        Assert.False(new QuickbooksInvoicesGridViewModel { Balance = 10 }.IsPaid);
        Assert.True(new QuickbooksInvoicesGridViewModel { Balance = 10, DueDate = DateTime.Now.AddDays(-1) }.IsOverdue);
        Assert.False(new QuickbooksInvoicesGridViewModel { Balance = 0, DueDate = DateTime.Now.AddDays(-1) }.IsOverdue);
        Assert.False(new QuickbooksInvoicesGridViewModel { Balance = 10, DueDate = DateTime.Now.AddDays(1) }.IsOverdue);
    }

    [Fact]
    public void BatchResponse_ErrorBlob_JoinsTheMessages()
    {
        // With no messages ErrorBlob is null; otherwise the messages are joined with a comma and a
        // space.
        Assert.Null(new QuickbooksBatchInvoiceResponseModel().ErrorBlob);
        Assert.Equal("No customer, No term", new QuickbooksBatchInvoiceResponseModel { ErrorMessages = ["No customer", "No term"] }.ErrorBlob);
    }
}
