// Stand-in for the QuareVex server (host): the employee routes the convention does not answer: employees named by first and last name, their sick days and time off this year on the grid, sprint resources and allocations keyed by ResourceId/AllocationId, and an employee's sprint figures.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Server;

public static partial class Api
{
    private static string EmployeeName(JsonObject employee) => $"{employee["firstName"]} {employee["lastName"]}";

    private static IResult EmployeeSelector(Req r) => Results.Json(r.Store["Employee"].Where(e => e["isActive"]?.GetValueKind() != JsonValueKind.False)
        .OrderBy(EmployeeName).Select(e => new DropdownItem { Name = EmployeeName(e), Value = Store.Id(e)! }));

    private static IResult EmployeeViews(Req r)
    {
        var ids = (r.Body?["employeeIds"] as JsonArray)?.Select(id => id?.ToString()).ToList();
        return Results.Json(r.Store["Employee"].Where(e => ids == null || ids.Contains(Store.Id(e))).ToList());
    }

    /// <summary>The employee grid, each employee with the sick days and the days of approved time off taken this year.</summary>
    private static IResult EmployeeGrid(Req r)
    {
        var year = DateTime.UtcNow.Year;
        foreach (var employee in r.Store["Employee"])
        {
            employee["sickDaysYTD"] = r.Store["EmployeeSickDay"].Count(d => d["companyEmployeeId"]?.ToString() == Store.Id(employee) && ((DateTime?)d["dateOfSickDayUTc"])?.Year == year);
            employee["ptoYearToDate"] = r.Store["PtoRequest"].Where(p => employee["appUserId"] != null && p["employeeUserId"]?.ToString() == employee["appUserId"]!.ToString()
                    && p["isApproved"]?.GetValueKind() == JsonValueKind.True && ((DateTime?)p["startDate"])?.Year == year)
                .Sum(p => ((DateTime)p["endDate"]! - (DateTime)p["startDate"]!).TotalDays + 1);
        }
        return Convention(r);
    }

    /// <summary>Keeps a record whose id the client names by another key (e.g. ResourceId).</summary>
    private static IResult SaveKeyed(Req r, string collection, string key)
    {
        var posted = r.Body!.AsObject();
        posted["id"] = posted[key]?.DeepClone();
        var saved = r.Store.Save(collection, posted, r.UserId, r.TenantId);
        saved[key] = saved["id"]!.DeepClone();
        return Results.Json(saved);
    }

    /// <summary>The resources of the posted sprints and employees (none: all), with their sprint, employee and allocations (those on the posted clients and projects; none: all).</summary>
    private static IResult ResourceModels(Req r)
    {
        List<string?>? Ids(string key) => (r.Body?[key] as JsonArray)?.Select(id => id?.ToString()).ToList();
        var (sprintIds, employeeIds, clientIds, projectIds) = (Ids("sprintIds"), Ids("employeeIds"), Ids("clientIds"), Ids("projectIds"));
        return Results.Json(r.Store["EmployeeSprintResource"]
            .Where(x => (sprintIds is not { Count: > 0 } || sprintIds.Contains(x["sprintId"]?.ToString())) && (employeeIds is not { Count: > 0 } || employeeIds.Contains(x["employeeId"]?.ToString())))
            .Select(x =>
            {
                var view = View(r.Store, "EmployeeSprintResource", x, null);
                var employee = r.Store.Find("Employee", x["employeeId"]?.ToString());
                view["employeeName"] = employee == null ? null : EmployeeName(employee);
                view["appUserId"] = employee?["appUserId"]?.DeepClone();
                view["resourceAllocations"] = new JsonArray(r.Store["EmployeeSprintResourceAllocation"].Where(a => a["employeeSprintResourceId"]?.ToString() == Store.Id(x)
                    && (clientIds is not { Count: > 0 } || clientIds.Contains(ClientOfRecord(r.Store, a)))
                    && (projectIds is not { Count: > 0 } || projectIds.Contains(a["projectId"]?.ToString())))
                    .Select(a => (JsonNode)View(r.Store, "EmployeeSprintResourceAllocation", a, null)).ToArray());
                return view;
            }).ToList());
    }

    /// <summary>The user's stories in the sprint (their estimated hours, those completed) and the cost per sprint of the user's employee.</summary>
    private static IResult EmployeeSprintStats(Req r)
    {
        var (userId, sprintId) = (r.Http.Request.Query["userId"].ToString(), r.Http.Request.Query["sprintId"].ToString());
        var stories = r.Store["ProjectStory"].Where(s => userId.Length > 0 && s["assignedToId"]?.ToString() == userId && s["sprintId"]?.ToString() == sprintId).ToList();
        var completed = stories.Where(s => s["statusId"]?.ToString() == ProjectStoryStatusIds.Completed).ToList();
        return Results.Json(new QuareVex.Shared.Models.EmployeeResources.EmployeeSprintStatsModel
        {
            StoriesAssigned = stories.Count,
            StoriesCompleted = completed.Count,
            HoursAssigned = stories.Sum(s => (decimal?)s["estimatedHours"] ?? 0),
            HoursCompleted = completed.Sum(s => (decimal?)s["estimatedHours"] ?? 0),
            CostPerSprint = (decimal?)r.Store["Employee"].FirstOrDefault(e => userId.Length > 0 && e["appUserId"]?.ToString() == userId)?["costPerSprint"] ?? 0
        });
    }

    private static IResult ProjectsOfClients(Req r)
    {
        var clientIds = (r.Body as JsonArray)?.Select(id => id?.ToString()).ToList() ?? [];
        return Results.Json(r.Store["Project"].Where(p => clientIds.Contains(p["clientId"]?.ToString())).OrderBy(Store.NameOf)
            .Select(p => new DropdownItem { Name = Store.NameOf(p)!, Value = Store.Id(p)! }));
    }
}
