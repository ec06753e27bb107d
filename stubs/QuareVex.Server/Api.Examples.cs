// Stand-in for the QuareVex server (host): the developer examples' routes that join records (invoices with their customer, status, items and payments; tasks with their status and assignee) or page them (policies), and the routing-number lookup of the ACH example.
using System.Text.Json.Nodes;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>An invoice as EX_InvoiceReportViewModel: the invoice with its customer, status and term, its items and its payments.</summary>
    private static JsonObject InvoiceView(Store store, JsonObject invoice)
    {
        var joined = (JsonObject)invoice.DeepClone();
        joined["customer"] = store.Find("EX_Customer", invoice["customerId"]?.ToString())?.DeepClone();
        joined["invoiceStatus"] = store.Find("EX_InvoiceStatus", invoice["invoiceStatusId"]?.ToString())?.DeepClone();
        joined["invoiceTerm"] = store.Find("EX_InvoiceTerm", invoice["invoiceTermId"]?.ToString())?.DeepClone();
        return new JsonObject
        {
            ["invoice"] = joined,
            ["invoiceItems"] = new JsonArray(InvoiceRecords(store, "EX_InvoiceItem", Store.Id(invoice)).ToArray<JsonNode?>()),
            ["invoicePayments"] = new JsonArray(InvoiceRecords(store, "EX_InvoicePayment", Store.Id(invoice)).ToArray<JsonNode?>())
        };
    }

    /// <summary>The items or payments of an invoice, payments with their method.</summary>
    private static IEnumerable<JsonObject> InvoiceRecords(Store store, string collection, string? invoiceId) =>
        store[collection].Where(x => x["invoiceId"]?.ToString() == invoiceId).Select(x =>
        {
            var record = (JsonObject)x.DeepClone();
            if (record.ContainsKey("paymentMethodId"))
                record["paymentMethod"] = store.Find("EX_InvoicePaymentMethod", x["paymentMethodId"]?.ToString())?.DeepClone();
            return record;
        });

    /// <summary>A task as EX_TaskModel: with the names of its status and of the user it is assigned to.</summary>
    private static JsonObject TaskView(Store store, JsonObject task)
    {
        var view = (JsonObject)task.DeepClone();
        view["statusName"] = store.Find("EX_TaskStatus", task["statusId"]?.ToString())?["name"]?.DeepClone();
        view["assignedToName"] = store.NameOf("User", task["assignedToId"]?.ToString());
        return view;
    }

    /// <summary>Creates, edits and status changes of a task keep what is posted and answer the task as the board shows it.</summary>
    private static IResult SaveTask(Req r) =>
        r.Body is JsonObject posted ? Results.Json(TaskView(r.Store, r.Store.Save("EX_Task", posted, r.UserId, r.TenantId))) : Results.BadRequest();

    /// <summary>The routing-number lookup the ACH example calls (an outside service): code 200 with the bank of a number in seed.json, 404 and a message otherwise.</summary>
    private static IResult RoutingNumberLookup(Req r)
    {
        var number = Query(r, "rn");
        if (r.Store.Find("RoutingNumber", number) is not { } bank)
            return Results.Json(new JsonObject { ["code"] = 404, ["message"] = "not found", ["rn"] = number });
        var found = (JsonObject)bank.DeepClone();
        found["code"] = 200;
        found["message"] = "OK";
        found["rn"] = number;
        return Results.Json(found);
    }

    /// <summary>The active policies matching searchText, from startIndex, numPolicies of them.</summary>
    private static IResult ActivePolicies(Req r)
    {
        var query = r.Http.Request.Query;
        var start = int.TryParse(query["startIndex"], out var s) ? s : 0;
        var count = int.TryParse(query["numPolicies"], out var n) ? n : int.MaxValue;
        return Results.Json(ActivePolicies(r.Store, query["searchText"]).Skip(start).Take(count));
    }

    private static IEnumerable<JsonObject> ActivePolicies(Store store, string? searchText) =>
        Filter(store["EX_Policy"], [KeyValuePair.Create("showInactive", (JsonNode?)"false"), KeyValuePair.Create("searchText", (JsonNode?)searchText)]);
}
