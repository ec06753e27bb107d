// Stand-in for the QuareVex server (host): the billing and QuickBooks routes the convention does not answer (support stories and the billing table among them). QuickBooks is never called: the connection, customers, invoices, their mails and PDFs live in the store.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Constants.UserNotifications;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Quickbooks;

namespace QuareVex.Server;

public static partial class Api
{
    private static bool IsTrue(JsonNode? node) => node?.GetValueKind() == JsonValueKind.True || node?.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) == true;

    // The authorization lands straight on the page QuickBooks would send the user back to.
    private static IResult QuickbooksAuthorizationUrl(Req r) => Results.Json(new QuickbooksAuthorizationUrl
    {
        AuthorizationUrl = $"/billing/quickbookscallback?code={Guid.NewGuid():N}&realmId={Guid.NewGuid():N}"
    });

    private static IResult QuickbooksBearerToken(Req r)
    {
        r.Body!["tenantId"] = r.TenantId;
        r.Store.Save("QuickbooksToken", r.Body.AsObject(), r.UserId, r.TenantId);
        return Results.Ok();
    }

    private static IResult HasQuickbooksToken(Req r) => Results.Json(r.Store["QuickbooksToken"].Any(t => t["tenantId"]?.ToString() == r.TenantId));

    private static IResult QuickbooksCustomerSelectors(Req r) =>
        Results.Json(r.Store["QuickbooksCustomer"].OrderBy(c => c["companyName"]?.ToString())
            .Select(c => new QuareVex.Shared.Models.Generic.DropdownItem { Name = c["companyName"]?.ToString()!, Value = Store.Id(c)! }));

    /// <summary>The customers as the grid shows them: by company name, with their open balance.</summary>
    private static IResult QuickbooksCustomerGrid(Req r)
    {
        var rows = r.Store["QuickbooksCustomer"].Select(c => new JsonObject
        {
            ["id"] = Store.Id(c), ["name"] = c["companyName"]?.DeepClone(), ["email"] = c["primaryEmailAddr"]?.DeepClone(), ["phone"] = c["primaryPhone"]?.DeepClone(),
            ["city"] = c["primaryAddrCity"]?.DeepClone(), ["state"] = c["primaryAddrCountrySubDivisionCode"]?.DeepClone(), ["postalCode"] = c["primaryAddrPostalCode"]?.DeepClone(),
            ["balance"] = r.Store["QuickbooksInvoice"].Where(i => i["customerId"]?.ToString() == Store.Id(c)).Sum(i => (decimal?)i["balance"] ?? 0)
        });
        return Grid(r, rows, typeof(QuickbooksCustomerGridViewModel));
    }

    private static IResult Grid(Req r, IEnumerable<JsonObject> rows, Type type)
    {
        var request = r.Body!["dataSourceRequest"].Deserialize<Telerik.DataSource.DataSourceRequest>(Store.Json)!;
        var items = rows.Select(x => x.Deserialize(type, Store.Json)).ToList();
        return Results.Json(Telerik.DataSource.Extensions.QueryableExtensions.ToDataSourceResult(items, request).ToTelerikDataServerResult<object>(request));
    }

    /// <summary>The invoices matching the search and clients; paid ones only when ShowPaid.</summary>
    private static IResult QuickbooksInvoiceGrid(Req r)
    {
        var filter = r.Body!.AsObject();
        var invoices = r.Store["QuickbooksInvoice"].Where(i => IsTrue(filter["showPaid"]) || ((decimal?)i["balance"] ?? 0) != 0);
        return Grid(r, Filter(invoices, filter.Where(f => f.Key is "searchText" or "clientIds")), typeof(QuickbooksInvoicesGridViewModel));
    }

    /// <summary>The billables matching the filter (invoiced ones only with ShowInvoiced), with names, story and ticket numbers and whether their client has a QuickBooks customer.</summary>
    private static IResult BillableGrid(Req r)
    {
        var filter = r.Body!.AsObject();
        var billables = r.Store["Billable"].Where(b => IsTrue(filter["showInvoiced"]) || b["quickbooksInvoiceId"] == null);
        return Results.Json(Filter(billables, filter).Select(b =>
        {
            var view = View(r.Store, "Billable", b, null);
            view["isQuickbooksConfigured"] = r.Store.Find("Client", b["clientId"]?.ToString())?["quickbooksCustomerId"]?.ToString() is { Length: > 0 };
            view["recurrenceTypeName"] = r.Store.NameOf("BillableRecurrenceType", b["recurrenceTypeId"]?.ToString());
            view["projectStoryNumber"] = r.Store.Find("ProjectStory", Str(b["projectStoryId"]))?["storyNumber"]?.DeepClone();
            view["ticketNumber"] = r.Store.Find("Ticket", Str(b["ticketId"]))?["ticketNumber"]?.DeepClone();
            return view;
        }).ToList());
    }

    private static IResult RecurringBillableGrid(Req r) => Results.Json(r.Store["RecurringBillable"].Select(b =>
    {
        var view = View(r.Store, "RecurringBillable", b, null);
        string? NameIn(string collection, string key) => r.Store.NameOf(collection, b[key]?.ToString());
        view["startingSprintName"] = NameIn("Sprint", "startingSprintId");
        view["lastBilledSprintName"] = NameIn("Sprint", "lastBilledSprintId");
        view["recurranceTypeName"] = NameIn("BillableRecurrenceType", "recurranceTypeId");
        return view;
    }).ToList());

    /// <summary>One billable per selected recurring billable in the sprint, each recurring billable stamped as billed now in that sprint.</summary>
    private static IResult BillablesFromRecurring(Req r)
    {
        var sprintId = r.Body!["sprintId"]?.ToString();
        foreach (var id in (r.Body["recurringBillableIds"] as JsonArray ?? []).Select(i => i?.ToString()))
        {
            if (r.Store.Find("RecurringBillable", id) is not { } recurring)
                continue;
            var billableId = Guid.NewGuid().ToString();
            r.Store.Save("Billable", new JsonObject(Store.NodeOptions)
            {
                ["id"] = billableId, ["billableId"] = billableId, ["billableNumber"] = r.Store["Billable"].Select(b => (long?)b["billableNumber"] ?? 0).DefaultIfEmpty(0).Max() + 1,
                ["clientId"] = recurring["clientId"]?.DeepClone(), ["projectId"] = recurring["projectId"]?.DeepClone(), ["sprintId"] = sprintId,
                ["name"] = recurring["memo"]?.DeepClone(), ["internalNote"] = recurring["internalNote"]?.DeepClone(), ["rate"] = recurring["amount"]?.DeepClone(), ["quantity"] = 1m,
                ["qbItemId"] = recurring["qbItemId"]?.DeepClone(), ["qbTermId"] = recurring["qbTermId"]?.DeepClone(), ["invoiceSeparately"] = recurring["invoiceSeparately"]?.DeepClone(),
                ["isRecurring"] = true, ["recurrenceTypeId"] = recurring["recurranceTypeId"]?.DeepClone(), ["recurringBillableId"] = id
            }, r.UserId, r.TenantId);
            recurring["lastBilledDate"] = DateTime.UtcNow;
            recurring["lastBilledSprintId"] = sprintId;
        }
        return Results.Ok();
    }

    /// <summary>A story as the support tab and the billing table list it: its names, its client's hourly rate, and the billable made for it (billed hours: the story's billable hours, else its billables').</summary>
    private static JsonObject BillableStoryRow(Req r, JsonObject story)
    {
        var billables = r.Store["Billable"].Where(b => Str(b["projectStoryId"]) == Store.Id(story)).ToList();
        var clientId = ClientOfRecord(r.Store, story);
        var sprintId = story["completedSprintId"] ?? story["sprintId"];
        return new JsonObject(Store.NodeOptions)
        {
            ["storyId"] = Store.Id(story), ["storyNumber"] = story["storyNumber"]?.DeepClone(), ["storyName"] = Str(story["name"]), ["ticketId"] = Str(story["ticketId"]),
            ["storyStatusId"] = Str(story["statusId"]), ["storyStatus"] = NameIn(r, "ProjectStoryStatus", story["statusId"]),
            ["projectId"] = Str(story["projectId"]), ["projectName"] = NameIn(r, "Project", story["projectId"]), ["epicId"] = Str(story["epicId"]), ["epicName"] = NameIn(r, "ProjectEpic", story["epicId"]),
            ["sprintId"] = Str(sprintId), ["completedSprintId"] = Str(sprintId), ["completedSprintName"] = NameIn(r, "Sprint", sprintId),
            ["clientId"] = clientId, ["clientName"] = r.Store.NameOf("Client", clientId), ["clientHourlyRate"] = r.Store.Find("Client", clientId)?["hourlyRate"]?.DeepClone(),
            ["assignedToId"] = Str(story["assignedToId"]), ["assignedToName"] = NameIn(r, "User", story["assignedToId"]), ["estimatedHours"] = story["estimatedHours"]?.DeepClone(),
            ["billableHours"] = story["billableHours"]?.DeepClone() ?? (billables.Count > 0 ? billables.Sum(b => (decimal?)b["quantity"] ?? 0) : null),
            ["billableId"] = billables.Select(Store.Id).FirstOrDefault(), ["createdById"] = Str(billables.FirstOrDefault()?["createdById"]),
            ["createdByName"] = NameIn(r, "User", billables.FirstOrDefault()?["createdById"])
        };
    }

    /// <summary>The support stories (stories attached to a ticket) of the chosen clients, projects and sprints: billed ones only with ShowBilled, completed ones only with OnlyShowCompletedStories; unbilled hours are the estimate.</summary>
    private static IResult BillableStoryGrid(Req r)
    {
        var filter = r.Body!.AsObject();
        var rows = r.Store["ProjectStory"].Where(s => Str(s["ticketId"]) != null && (!IsTrue(filter["onlyShowCompletedStories"]) || Str(s["statusId"]) == ProjectStoryStatusIds.Completed))
            .Select(s => BillableStoryRow(r, s)).Where(s => IsTrue(filter["showBilled"]) || s["billableId"] == null);
        return Results.Json(Filter(rows, filter.Where(f => f.Key is "searchText" or "clientIds" or "projectIds" or "sprintIds")).Select(s =>
        {
            s["billableHours"] ??= s["estimatedHours"]?.DeepClone();
            return s;
        }).ToList());
    }

    /// <summary>One billable per chosen support story in the chosen sprint, for its hours at its client's rate; the story then counts as billed.</summary>
    private static IResult BillablesFromSupport(Req r)
    {
        foreach (var row in r.Body!["supportStorys"] as JsonArray ?? [])
            SaveBillable(r with
            {
                Body = new JsonObject(Store.NodeOptions)
                {
                    ["name"] = Str(row?["storyName"]), ["clientId"] = Str(row?["clientId"]), ["projectId"] = Str(row?["projectId"]), ["projectEpicId"] = Str(row?["epicId"]),
                    ["projectStoryId"] = Str(row?["storyId"]), ["ticketId"] = Str(r.Store.Find("ProjectStory", Str(row?["storyId"]))?["ticketId"]), ["sprintId"] = Str(r.Body["sprintId"]),
                    ["rate"] = row?["clientHourlyRate"]?.DeepClone(), ["quantity"] = row?["billableHours"]?.DeepClone()
                }
            });
        return Results.Ok();
    }

    /// <summary>The stories of the sprint (of the status, when one is chosen; with billable hours only, when asked) with their hours and billables.</summary>
    private static IResult BillingTableStories(Req r) => Results.Json(r.Store["ProjectStory"].Select(s => BillableStoryRow(r, s))
        .Where(s => Str(s["sprintId"]) == Str(r.Body!["sprintId"]) && (Str(r.Body["storyStatusId"]) is not { } status || Str(s["storyStatusId"]) == status)
            && (!IsTrue(r.Body["onlyBillableStories"]) || (decimal?)s["billableHours"] > 0)).ToList());

    /// <summary>One invoice per client for the sum of its selected billables, numbered on from the last; each is pushed to the user's billing hub group.</summary>
    private static IResult BatchInvoices(Req r)
    {
        var billables = (r.Body as JsonArray ?? []).Select(id => r.Store.Find("Billable", id?.ToString())).OfType<JsonObject>().Where(b => b["quickbooksInvoiceId"] == null);
        var hub = r.Http.RequestServices.GetRequiredService<IHubContext<RelayHub>>();
        foreach (var group in billables.GroupBy(b => b["clientId"]?.ToString()).ToList())
        {
            var client = r.Store.Find("Client", group.Key);
            var customer = r.Store.Find("QuickbooksCustomer", client?["quickbooksCustomerId"]?.ToString());
            if (client == null || customer == null)
                return Results.BadRequest(new QuickbooksBatchInvoiceResponseModel { ErrorMessages = [$"{(client == null ? "A client" : Store.NameOf(client))} has no Quickbooks customer."] });
            var total = group.Sum(b => ((decimal?)b["rate"] ?? 0) * ((decimal?)b["quantity"] ?? 0));
            var number = (r.Store["QuickbooksInvoice"].Select(i => int.TryParse(i["docNumber"]?.ToString(), out var n) ? n : 0).DefaultIfEmpty(1000).Max() + 1).ToString();
            var invoice = r.Store.Save("QuickbooksInvoice", new JsonObject(Store.NodeOptions)
            {
                ["docNumber"] = number, ["customerId"] = Store.Id(customer), ["customerName"] = customer["companyName"]?.DeepClone(), ["clientId"] = group.Key,
                ["amount"] = total, ["balance"] = total, ["dueDate"] = DateTime.UtcNow.Date.AddDays(30),
                ["sprintName"] = r.Store.NameOf("Sprint", group.First()["sprintId"]?.ToString())
            }, r.UserId, r.TenantId);
            invoice["trnId"] = Store.Id(invoice);
            Notify(r, invoice, ActionTypes.Invoices);
            foreach (var billable in group)
            {
                billable["quickbooksInvoiceId"] = number;
                billable["quickbooksTrxId"] = Store.Id(invoice);
                billable["isInvoiced"] = true;
            }
            _ = hub.Clients.Group($"/billinghub:{r.UserId}").SendAsync("InvoiceCreated",
                new QuickbooksClientInvoicesCreatedHubMessageModel { ClientName = Store.NameOf(client), InvoiceNumber = number, InvoiceTotal = total });
        }
        return Results.Ok(new QuickbooksBatchInvoiceResponseModel { Success = true });
    }

    /// <summary>Removes the invoice; with updateBillables its billables are open for invoicing again.</summary>
    private static IResult DeleteQuickbooksInvoice(Req r)
    {
        if (r.Store.Remove("QuickbooksInvoice", Query(r, "invoiceId")) is not { } invoice)
            return Results.NotFound();
        if (IsTrue(Query(r, "updateBillables")))
            foreach (var billable in r.Store["Billable"].Where(b => b["quickbooksTrxId"]?.ToString() == Store.Id(invoice)))
            {
                billable["quickbooksInvoiceId"] = null;
                billable["quickbooksTrxId"] = null;
                billable["isInvoiced"] = false;
            }
        return Results.Ok();
    }

    private static IResult EmailQuickbooksInvoice(Req r)
    {
        if (r.Store.Find("QuickbooksInvoice", Query(r, "invoiceId")) is not { } invoice)
            return Results.NotFound();
        r.Store.Save("SentEmail", new JsonObject(Store.NodeOptions)
        {
            ["to"] = Query(r, "email"), ["subject"] = $"Invoice {invoice["docNumber"]}", ["quickbooksInvoiceId"] = Store.Id(invoice)
        }, r.UserId, r.TenantId);
        return Results.Ok();
    }

    private static IResult InvoicePdf(Req r)
    {
        // A customer user gets only its client's invoices.
        if (r.Store.Find("QuickbooksInvoice", Query(r, "invoiceId")) is not { } invoice || ClientOf(r) is { } clientId && Str(invoice["clientId"]) != clientId)
            return Results.NotFound();
        return Results.Json(Pdf($"Invoice {invoice["docNumber"]}", $"Customer: {invoice["customerName"]}", $"Sprint: {invoice["sprintName"]}",
            string.Create(Dollars, $"Amount: {(decimal?)invoice["amount"]:C}"), string.Create(Dollars, $"Balance: {(decimal?)invoice["balance"]:C}"), $"Due: {(DateTime?)invoice["dueDate"]:d}"));
    }

    // The PDF shows amounts in dollars, as the pages do, whatever the host's culture.
    private static readonly NumberFormatInfo Dollars = new() { CurrencySymbol = "$" };

    /// <summary>A one-page PDF showing the lines.</summary>
    private static byte[] Pdf(params string[] lines)
    {
        var text = string.Join(" ", lines.Select((l, i) => $"BT /F1 14 Tf 72 {760 - i * 24} Td ({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET"));
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.ASCII.GetByteCount(text)} >>\nstream\n{text}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    private static IResult PreviousSprint(Req r) =>
        r.Store["Sprint"].Select(AsSprint).Where(s => s.End < DateTime.UtcNow.Date).MaxBy(s => s.End) is { } sprint ? Results.Json(sprint) : Results.NoContent();
}
