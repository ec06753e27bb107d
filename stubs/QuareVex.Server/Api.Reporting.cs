// Stand-in for the QuareVex server (host): the report routes: the stories of all projects with their names, narrowed as the report's filter asks, and the stories each company user completed on a day.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Models.Reporting;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>A stored story as a report row, with its client (its project's), project, epic, sprint, status and assignee names.</summary>
    private static AllProjectsGridModel ReportRow(Req r, JsonObject story)
    {
        var clientId = ClientOfRecord(r.Store, story);
        return new AllProjectsGridModel
        {
            Id = Store.Id(story)!, Name = Str(story["name"])!, DateCreatedUtc = (DateTime?)story["dateCreatedUtc"] ?? default, DateCompletedUtc = (DateTime?)story["dateCompletedUtc"],
            ClientId = clientId!, ClientName = NameIn(r, "Client", clientId)!, ProjectId = Str(story["projectId"])!, ProjectName = NameIn(r, "Project", story["projectId"])!,
            EpicId = Str(story["epicId"])!, EpicName = NameIn(r, "ProjectEpic", story["epicId"])!, SprintId = Str(story["sprintId"])!, SprintName = NameIn(r, "Sprint", story["sprintId"])!,
            TicketId = Str(story["ticketId"])!, TicketName = NameIn(r, "Ticket", story["ticketId"])!, TicketNumber = (long?)r.Store.Find("Ticket", Str(story["ticketId"]))?["ticketNumber"],
            AssignedToId = Str(story["assignedToId"])!, AssignedToName = NameIn(r, "User", story["assignedToId"])!,
            StatusId = Str(story["statusId"])!, StatusName = NameIn(r, "ProjectStoryStatus", story["statusId"])!,
            EstimatedHours = (decimal?)story["estimatedHours"], ActualHours = (decimal?)story["actualHours"],
        };
    }

    /// <summary>The stories narrowed by name, clients, projects, sprint, assignee ("All Assigned", "All Unassigned" or a user) and completion days.</summary>
    private static IResult AllProjectsReport(Req r)
    {
        var f = r.Body.Deserialize<AllProjectsGridFilterModel>(Store.Json)!;
        bool In(List<string>? ids, string? id) => ids is not { Count: > 0 } || ids.Contains(id!);
        return Results.Json(r.Store["ProjectStory"].Select(s => ReportRow(r, s)).Where(s =>
            (string.IsNullOrEmpty(f.SearchText) || s.Name?.Contains(f.SearchText, StringComparison.OrdinalIgnoreCase) == true)
            && In(f.ClientIds, s.ClientId) && In(f.ProjectIds, s.ProjectId) && (string.IsNullOrEmpty(f.SprintId) || s.SprintId == f.SprintId)
            && f.AssignedToId switch { null or "" => true, "All Assigned" => s.AssignedToId != null, "All Unassigned" => s.AssignedToId == null, var id => s.AssignedToId == id }
            && (f.FromCompletedDateUtc == null || s.DateCompletedUtc?.Date >= f.FromCompletedDateUtc.Value.Date)
            && (f.ToCompletedDateUtc == null || s.DateCompletedUtc?.Date <= f.ToCompletedDateUtc.Value.Date)).ToList());
    }

    /// <summary>Each company user with the stories assigned to them that were completed on the report's day (its date comes in the browser's culture, with a time).</summary>
    private static IResult DailyCompletedStories(Req r)
    {
        var cultures = r.Http.Request.Headers.AcceptLanguage.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(l => CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => c.Name.Equals(l.Split(';')[0], StringComparison.OrdinalIgnoreCase)))
            .Append(CultureInfo.CurrentCulture).Append(CultureInfo.InvariantCulture);
        DateTime day = default;
        if (!cultures.Any(c => c != null && DateTime.TryParse(Query(r, "reportDate"), c, DateTimeStyles.None, out day)))
            return Results.BadRequest();
        var stories = r.Store["ProjectStory"].Where(s => ((DateTime?)s["dateCompletedUtc"])?.Date == day.Date).Select(s => ReportRow(r, s)).ToList();
        return Results.Json(CompanyUserRecords(r.Store).Select(u => new DailyStoryCompletionReportModel
        {
            UserId = Store.Id(u)!, DisplayName = Store.NameOf(u)!, DateCompleted = day.Date,
            CompletedStories = stories.Where(s => s.AssignedToId == Store.Id(u)).Select(s => new DailyCompletionStoryModel
            {
                ClientName = s.ClientName, ProjectName = s.ProjectName, StoryName = s.Name, EstimatedHours = s.EstimatedHours ?? 0, AdjustedHours = s.ActualHours ?? 0
            }).ToList()
        }).ToList());
    }
}
