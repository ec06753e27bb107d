// Stand-in for the QuareVex server (host): the employee task routes the convention does not answer: tasks belong to the user who makes them, the grid lists that user's tasks by status, a move to Completed is dated; a billable's id is its BillableId and it gets the next number.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.EmployeeTasks;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.EmployeeTasks;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    private static IResult SaveEmployeeTask(Req r)
    {
        var task = r.Body!.AsObject();
        task["assignedToId"] ??= r.UserId;
        var completed = task["taskStatusId"]?.ToString() == EmployeeTaskStatusIds.Completed;
        task["dateCompletedUtc"] = completed ? r.Store.Find("EmployeeTask", Store.Id(task))?["dateCompletedUtc"]?.DeepClone() ?? DateTime.UtcNow : null;
        return Results.Json(r.Store.Save("EmployeeTask", task, r.UserId, r.TenantId));
    }

    /// <summary>The signed-in user's tasks whose TaskStatusId is among StatusIds (none: all), filtered by the other values, with their status name.</summary>
    private static IResult EmployeeTaskGrid(Req r)
    {
        var filter = r.Body!.AsObject();
        var statusIds = (filter["statusIds"] as JsonArray)?.Select(s => s?.ToString()).ToList();
        var tasks = r.Store["EmployeeTask"].Where(t => t["assignedToId"]?.ToString() == r.UserId && (statusIds is not { Count: > 0 } || statusIds.Contains(t["taskStatusId"]?.ToString())));
        var rows = Filter(tasks, filter).Select(t =>
        {
            var view = View(r.Store, "EmployeeTask", t, null);
            view["taskStatusName"] = r.Store.NameOf("EmployeeTaskStatus", t["taskStatusId"]?.ToString());
            return view.Deserialize<EmployeeTaskViewModel>(Store.Json)!;
        }).ToList();
        var request = filter["dataSourceRequest"].Deserialize<DataSourceRequest>(Store.Json)!;
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }

    private static IResult SaveBillable(Req r)
    {
        var billable = r.Body!.AsObject();
        var id = billable["billableId"]?.ToString() is { Length: > 0 } billableId ? billableId : Guid.NewGuid().ToString();
        billable["billableId"] = id;
        billable["id"] = id;
        billable["billableNumber"] ??= r.Store["Billable"].Select(b => (long?)b["billableNumber"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        return Results.Json(r.Store.Save("Billable", billable, r.UserId, r.TenantId));
    }
}
