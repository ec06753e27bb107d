// Stand-in for the QuareVex server (host): the dashboard's totals and per-user story figures, computed from the stored records.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Models.Dashboard;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>The signed-in user's client (a customer user), or null for a company user who sees every client's records.</summary>
    private static bool OfDashClient(Req r, JsonNode? projectId) => ClientOf(r) is not { } clientId || Str(r.Store.Find("Project", Str(projectId))?["clientId"]) == clientId;

    private static IResult DashCount(IEnumerable<JsonObject> records) => Results.Text(records.Count().ToString());

    private static bool Completed(JsonObject story) => Str(story["statusId"]) == ProjectStoryStatusIds.Completed;

    private static IEnumerable<JsonObject> DashStories(Req r) => r.Store["ProjectStory"].Where(s => s["isActive"]?.GetValueKind() != JsonValueKind.False && OfDashClient(r, s["projectId"]));

    private static IResult DashOpenTickets(Req r) => DashCount(r.Store["Ticket"].Where(t => (ClientOf(r) is not { } clientId || Str(t["clientId"]) == clientId)
        && Str(t["statusId"] ?? t["ticketStatusId"]) is not (TicketStatusIds.Closed or TicketStatusIds.Shelved)));

    private static IResult DashActiveTests(Req r) => DashCount(r.Store["TestSuite"].Where(t => t["isVisibleToClient"]?.GetValueKind() == JsonValueKind.True
        && t["isClosed"]?.GetValueKind() != JsonValueKind.True && OfDashClient(r, t["projectId"])));

    private static IResult DashOfClient(Req r, string collection) => DashCount(r.Store[collection].Where(x => x["isActive"]?.GetValueKind() != JsonValueKind.False
        && (ClientOf(r) is not { } clientId || Str(x["clientId"]) == clientId)));

    /// <summary>The sprint the filter names: the one running now, or the last one that ended before it.</summary>
    private static string? DashSprint(Req r, DashboardFilterOptions filter)
    {
        var now = DateTime.UtcNow;
        var sprints = r.Store["Sprint"].Where(s => (DateTime?)s["start"] != null).OrderBy(s => (DateTime?)s["start"]).ToList();
        var current = sprints.FirstOrDefault(s => (DateTime?)s["start"] <= now && now < ((DateTime?)s["end"])?.AddDays(1));
        var before = (DateTime?)current?["start"] ?? now;
        return (filter == DashboardFilterOptions.ThisSprint ? current : sprints.LastOrDefault(s => ((DateTime?)s["end"])?.AddDays(1) <= before)) is { } sprint ? Store.Id(sprint) : null;
    }

    /// <summary>The stories the filterOption keeps: sprint options by the story's sprint, year options by the completion (or creation) date.</summary>
    private static IEnumerable<JsonObject> DashFiltered(Req r, IEnumerable<JsonObject> stories, string dateField)
    {
        var filter = Enum.TryParse<DashboardFilterOptions>(Query(r, "filterOption"), out var f) ? f : DashboardFilterOptions.ThisSprint;
        if (filter is DashboardFilterOptions.ThisSprint or DashboardFilterOptions.LastSprint)
        {
            var sprintId = DashSprint(r, filter);
            return stories.Where(s => sprintId != null && Str(s["sprintId"]) == sprintId);
        }
        var year = DateTime.UtcNow.Year - (filter == DashboardFilterOptions.LastYear ? 1 : 0);
        return stories.Where(s => ((DateTime?)s[dateField])?.Year == year);
    }

    private static IEnumerable<JsonObject> DashAssigned(Req r, bool completed) => DashFiltered(r,
        DashStories(r).Where(s => Completed(s) == completed && Str(s["assignedToId"]) != null), completed ? "dateCompletedUtc" : "dateCreatedUtc");

    private static List<NameTotalDataModel> DashPerUser(Req r, IEnumerable<JsonObject> stories) => stories.GroupBy(s => NameIn(r, "User", s["assignedToId"]) ?? "")
        .OrderBy(g => g.Key).Select(g => new NameTotalDataModel { Name = g.Key, Value = g.Count() }).ToList();

    /// <summary>A story is done on time when it was completed by the end of its sprint.</summary>
    private static bool OnTime(Req r, JsonObject story) =>
        (DateTime?)story["dateCompletedUtc"] <= ((DateTime?)r.Store.Find("Sprint", Str(story["sprintId"]))?["end"])?.AddDays(1);

    /// <summary>One non-empty list per project of the incomplete assigned stories, per user, named by the project.</summary>
    private static List<List<T>> DashByProject<T>(Req r, Func<string, string, IEnumerable<JsonObject>, T> item) => DashAssigned(r, false)
        .GroupBy(s => NameIn(r, "Project", s["projectId"]) ?? "").OrderBy(p => p.Key)
        .Select(p => p.GroupBy(s => NameIn(r, "User", s["assignedToId"]) ?? "").OrderBy(u => u.Key).Select(u => item(u.Key, p.Key, u)).ToList()).ToList();

    private static IResult DashStoriesByProject(Req r) =>
        Results.Json(DashByProject(r, (user, project, stories) => new NameTotalDataModel { Name = user, Group = project, Value = stories.Count() }));

    private static IResult DashEstimatesByProject(Req r) => Results.Json(DashByProject(r, (user, project, stories) =>
        new NameTotalDataModelDecimal { Name = user, Group = project, Value = stories.Sum(s => (decimal?)s["estimatedHours"] ?? 0) }));
}
