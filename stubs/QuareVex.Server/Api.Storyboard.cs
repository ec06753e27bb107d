// Stand-in for the QuareVex server (host): the storyboard routes (the board's stories narrowed by its filter, the per-status counts of a sprint, the filter kept per user) and the story messages sent to the storyboards and project planners of the tenant.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Models.Storyboard;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>Stories of a sprint: a Completed one by the sprint it was completed in, others by their sprint; no sprint named: every story.</summary>
    private static IEnumerable<JsonObject> SprintStories(Req r, string? sprintId) => r.Store["ProjectStory"].Where(s => sprintId == null
        || Str(Str(s["statusId"]) == ProjectStoryStatusIds.Completed ? s["completedSprintId"] ?? s["sprintId"] : s["sprintId"]) == sprintId);

    /// <summary>The board's stories: those of the sprint narrowed by projects, assignees and statuses (empty lists narrow nothing), Completed ones to the last CompletedAge days.</summary>
    private static IResult StoryboardStories(Req r)
    {
        var f = r.Body.Deserialize<StoryboardFilterModel>(Store.Json) ?? new();
        bool In(List<string>? ids, JsonNode? id) => ids is not { Count: > 0 } || ids.Contains(Str(id)!);
        return Results.Json(SprintStories(r, f.SprintId).Where(s => In(f.ProjectIds, s["projectId"]) && In(f.AssignedToIds, s["assignedToId"]) && In(f.StatusIds, s["statusId"])
                && (f.CompletedAge == null || Str(s["statusId"]) != ProjectStoryStatusIds.Completed || (DateTime?)s["dateCompletedUtc"] >= DateTime.UtcNow.AddDays(-f.CompletedAge.Value)))
            .Select(s => StoryView(r.Store, s)).ToList());
    }

    /// <summary>The number of the sprint's stories in each status (the sprint id is the posted JSON string).</summary>
    private static IResult StoryStatusCount(Req r) => Results.Json(SprintStories(r, Str(r.Body)).GroupBy(s => Str(s["statusId"]))
        .Select(g => new StoryCountModel { StoryStatusId = g.Key!, TotalStories = g.Count() }).ToList());

    /// <summary>Keeps the user's board filter; a null one clears it, so the board starts from its defaults.</summary>
    private static IResult SaveStoryboardFilter(Req r)
    {
        if (r.Body != null)
            return SaveFilter(r, "StoryboardFilter");
        r.Store["StoryboardFilter"].RemoveAll(x => Str(x["userId"]) == r.UserId);
        return Results.Ok();
    }

    /// <summary>Runs a story save, drop or delete, then tells the tenant's storyboards and project planners: the story, or the deleted story's id.</summary>
    private static IResult StoryMessage(Req r, Func<Req, IResult> handle, string method)
    {
        var deletedId = method == "StoryDeleted" ? r.Id : null;
        var result = handle(r);
        var storyId = Str((r.Body as JsonObject)?["epicStoryId"]) ?? Str((r.Body as JsonObject)?["storyId"]);
        object? message = (object?)deletedId ?? (r.Store.Find("ProjectStory", storyId) is { } story ? StoryView(r.Store, story) : null);
        if (message != null && result is not IStatusCodeHttpResult { StatusCode: >= 400 })
            foreach (var hub in new[] { "/storyhub", "/projectplannerhub" })
                Send(r, hub, method, message);
        return result;
    }
}
