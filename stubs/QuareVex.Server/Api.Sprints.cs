// Stand-in for the QuareVex server (host): the sprint routes the convention does not answer: open and ranged sprint selectors and the sprint financials with their figures from the sprint's billables, stories and tickets.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Server;

public static partial class Api
{
    private static Sprint AsSprint(JsonObject record) => record.Deserialize<Sprint>(Store.Json)!;

    private static IResult Selectors(IEnumerable<Sprint> sprints) =>
        Results.Json(sprints.OrderBy(s => s.Start).Select(s => new DropdownItem { Name = s.Name, Value = s.Id }));

    private static int Number(Req r, string key) => int.TryParse(r.Http.Request.Query[key], out var number) ? number : 0;

    private static IResult OpenSprintSelectors(Req r) =>
        Selectors(r.Store["Sprint"].Select(AsSprint).AsQueryable().OpenSprints(true, r.Http.Request.Query["includeSprintId"].FirstOrDefault() is { Length: > 0 } id ? id : null, Number(r, "numberOfPastSprints")));

    private static IResult RangedSprintSelectors(Req r) =>
        Selectors(r.Store["Sprint"].Select(AsSprint).AsQueryable().SprintRange(Number(r, "numberOfPastSprints"), Number(r, "numberOfFutureSprints")));

    /// <summary>The financials of the posted SprintIds (none: all), each with its sprint and status names and the figures of its sprint.</summary>
    private static IResult SprintFinancials(Req r)
    {
        var sprintIds = (r.Body?["sprintIds"] as JsonArray)?.Select(id => id?.ToString()).ToList();
        return Results.Json(r.Store["SprintFinancial"].Where(f => sprintIds is not { Count: > 0 } || sprintIds.Contains(f["sprintId"]?.ToString())).Select(f =>
        {
            var view = View(r.Store, "SprintFinancial", f, null);
            var sprintId = f["sprintId"]?.ToString();
            view["financialStatusName"] = r.Store.NameOf("SprintFinancialStatus", f["financialStatusId"]?.ToString());
            var billables = r.Store["Billable"].Where(b => b["sprintId"]?.ToString() == sprintId).ToList();
            decimal? Sum(string? flag) => billables.Where(b => flag == null || b[flag]?.GetValueKind() == JsonValueKind.True).Select(b => ((decimal?)b["rate"] ?? 0) * ((decimal?)b["quantity"] ?? 0))
                .Aggregate((decimal?)null, (sum, total) => (sum ?? 0) + total);
            view["billed"] = Sum(null);
            view["invoiced"] = Sum("isInvoiced");
            view["paid"] = Sum("isPaid");
            var stories = r.Store["ProjectStory"].Where(s => s["sprintId"]?.ToString() == sprintId).ToList();
            var completed = stories.Where(s => s["statusId"]?.ToString() == ProjectStoryStatusIds.Completed).ToList();
            view["storiesCompleted"] = completed.Count;
            view["storyHoursCompleted"] = completed.Sum(s => (decimal?)s["actualHours"] ?? 0);
            view["activeProjects"] = stories.Select(s => s["projectId"]?.ToString()).Where(p => p != null).Distinct().Count();
            view["ticketsClosed"] = r.Store["Ticket"].Count(t => t["sprintId"]?.ToString() == sprintId && (t["statusId"] ?? t["ticketStatusId"])?.ToString() == TicketStatusIds.Closed);
            return view;
        }).ToList());
    }
}
