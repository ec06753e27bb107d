// Stand-in for the QuareVex server (host): the project routes the convention does not answer (per-user filters, the project grid and details, epics with their stories, story saves and changes, comments with replies, story files, tags, the power table).
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Server;

public static partial class Api
{
    private static string? Str(JsonNode? node) => node?.ToString() is { Length: > 0 } text ? text : null;

    private static string? Query(Req r, string key) => Str(r.Http.Request.Query[key].FirstOrDefault());

    /// <summary>The signed-in user's saved filter of a page (of one project when the route names it): an empty answer when none was saved.</summary>
    private static IResult GetFilter(Req r, string collection) =>
        Mine(r, collection).FirstOrDefault(f => Str(f["projectId"]) == Query(r, "projectId")) is { } filter ? Results.Json(filter) : Results.Text("");

    private static IResult SaveFilter(Req r, string collection)
    {
        var posted = r.Body!.AsObject();
        posted["userId"] = r.UserId;
        posted["id"] = Mine(r, collection).FirstOrDefault(f => Str(f["projectId"]) == Str(posted["projectId"]))?["id"]?.DeepClone();
        return Results.Json(Store.Id(r.Store.Save(collection, posted, r.UserId, r.TenantId)));
    }

    /// <summary>Saves the posted record under the id its model names (e.g. epicId, commentId), keeping that field the record's id.</summary>
    private static JsonObject SaveAs(Req r, string collection, string idField)
    {
        var posted = r.Body!.AsObject();
        posted["id"] = Str(posted[idField]) ?? Guid.NewGuid().ToString();
        posted[idField] = posted["id"]!.DeepClone();
        return r.Store.Save(collection, posted, r.UserId, r.TenantId);
    }

    private static string? NameIn(Req r, string collection, JsonNode? id) => r.Store.NameOf(collection, Str(id));

    /// <summary>The project rows with the names and type the grid shows.</summary>
    private static IResult ProjectGrid(Req r)
    {
        foreach (var project in r.Store["Project"])
        {
            project["typeId"] = project["projectTypeId"]?.DeepClone();
            project["typeName"] = NameIn(r, "ProjectType", project["projectTypeId"]);
            project["productOwnerName"] = NameIn(r, "User", project["productOwnerId"]);
            project["leadDeveloperName"] = NameIn(r, "User", project["leadDeveloperId"]);
            project["tenantName"] = NameIn(r, "Tenant", project["tenantId"]);
        }
        return Convention(r);
    }

    private static IResult ProjectDetails(Req r)
    {
        if (r.Store.Find("Project", Query(r, "projectId")) is not { } project)
            return Results.NotFound();
        return Results.Json(new JsonObject
        {
            ["projectId"] = Store.Id(project), ["projectName"] = Str(project["name"]), ["customerDescription"] = Str(project["customerDescription"]),
            ["createdById"] = Str(project["createdById"]), ["createdByName"] = NameIn(r, "User", project["createdById"]),
            ["productOwnerId"] = Str(project["productOwnerId"]), ["productOwnerName"] = NameIn(r, "User", project["productOwnerId"]),
            ["leadDeveloperId"] = Str(project["leadDeveloperId"]), ["leadDeveloperName"] = NameIn(r, "User", project["leadDeveloperId"]),
            ["dateCreatedUtc"] = project["dateCreatedUtc"]?.DeepClone(), ["clientId"] = Str(project["clientId"]), ["clientName"] = NameIn(r, "Client", project["clientId"]),
            ["slackChannelName"] = Str(project["slackChannelName"]), ["googleDriveFolderId"] = Str(project["googleDriveFolderId"]),
            ["estimatedNumberOfSprints"] = project["estimatedNumberOfSprints"]?.DeepClone(),
            ["typeId"] = Str(project["projectTypeId"]),
            ["startingSprintName"] = NameIn(r, "Sprint", project["startingSprintId"]), ["endingSprintName"] = NameIn(r, "Sprint", project["endingSprintId"]),
        });
    }

    /// <summary>A story as the editors and cards read it: its names, tags and what it holds.</summary>
    private static JsonObject StoryView(Store store, JsonObject story)
    {
        var view = (JsonObject)story.DeepClone();
        var id = Store.Id(story);
        string? Name(string collection, string field) => store.NameOf(collection, Str(story[field]));
        view["epicStoryId"] = id;
        view["storyId"] = id;
        view["createdByName"] = Name("User", "createdById");
        view["assignedToName"] = Name("User", "assignedToId");
        view["sprintName"] = Name("Sprint", "sprintId");
        view["sprintEndDate"] = store.Find("Sprint", Str(story["sprintId"]))?["end"]?.DeepClone();
        view["statusName"] = Name("ProjectStoryStatus", "statusId");
        view["epicName"] = Name("ProjectEpic", "epicId");
        view["projectName"] = Name("Project", "projectId");
        view["clientName"] = Name("Client", "clientId");
        view["ticketNumber"] = store.Find("Ticket", Str(story["ticketId"]))?["ticketNumber"]?.DeepClone();
        view["hasDescription"] = Str(story["description"]) != null;
        view["hasComments"] = store["ProjectStoryComment"].Any(c => Str(c["storyId"]) == id);
        view["hasFiles"] = store["ProjectStoryFile"].Any(f => Str(f["storyId"]) == id);
        view["hasToDos"] = story["toDos"] is JsonArray { Count: > 0 };
        view["projectStoryLogs"] = new JsonArray(store["ProjectStoryLog"].Where(l => Str(l["storyId"]) == id).Reverse().Select(l => (JsonNode)View(store, "ProjectStoryLog", l, null)).ToArray());
        view["tags"] = new JsonArray(store["StoryTag"].Where(t => Str(t["storyId"]) == id).Select(t => (JsonNode)t.DeepClone()).ToArray());
        return view;
    }

    private static IEnumerable<JsonObject> StoriesOf(Req r, string field, string? id) => r.Store["ProjectStory"].Where(s => id != null && Str(s[field]) == id);

    private static IResult ProjectEpics(Req r) => Results.Json(r.Store["ProjectEpic"].Where(e => Str(e["projectId"]) == Query(r, "projectId"))
        .OrderBy(e => (int?)e["displayOrder"] ?? 0).Select(e =>
        {
            var view = (JsonObject)e.DeepClone();
            view["statusId"] = e["epicStatusId"]?.DeepClone();
            view["isActive"] ??= true;
            view["tags"] = new JsonArray(r.Store["EpicTag"].Where(t => Str(t["epicId"]) == Store.Id(e)).Select(t => (JsonNode)t.DeepClone()).ToArray());
            view["stories"] = new JsonArray(StoriesOf(r, "epicId", Store.Id(e)).Select(s => (JsonNode)StoryView(r.Store, s)).ToArray());
            return view;
        }));

    /// <summary>A new story takes the next story number, its epic's project and the project's client; the save is logged (and a change of status as a move). The answer is the story id as text.</summary>
    private static IResult SaveStory(Req r)
    {
        var posted = r.Body!.AsObject();
        if (Str(posted["epicStoryId"]) == null)
        {
            posted["storyNumber"] = r.Store["ProjectStory"].Select(s => (long?)s["storyNumber"] ?? 0).DefaultIfEmpty().Max() + 1;
            posted["projectId"] ??= r.Store.Find("ProjectEpic", Str(posted["epicId"]))?["projectId"]?.DeepClone();
            posted["clientId"] ??= r.Store.Find("Project", Str(posted["projectId"]))?["clientId"]?.DeepClone();
        }
        var stored = r.Store.Find("ProjectStory", Str(posted["epicStoryId"]));
        var statusId = Str(stored?["statusId"]);
        var story = SaveAs(r, "ProjectStory", "epicStoryId");
        LogStory(r, Store.Id(story), stored == null ? "created this story" : "updated this story");
        if (stored != null)
            LogStoryMove(r, story, statusId);
        SetStory(r, Store.Id(story));
        return Results.Text(Store.Id(story));
    }

    /// <summary>Keeps a line of the story's history, by the signed-in user, dated now.</summary>
    private static void LogStory(Req r, string? storyId, string message) =>
        r.Store.Save("ProjectStoryLog", new JsonObject(Store.NodeOptions) { ["storyId"] = storyId, ["message"] = message }, r.UserId, r.TenantId);

    /// <summary>Logs the story's move when its status is no longer the one it had.</summary>
    private static void LogStoryMove(Req r, JsonObject story, string? statusIdBefore)
    {
        if (Str(story["statusId"]) is { } statusId && statusId != statusIdBefore)
            LogStory(r, Store.Id(story), $"moved this story to {NameIn(r, "ProjectStoryStatus", statusId)}");
    }

    /// <summary>Sets fields of a stored story, logging a change of status as a move; a story set Completed is stamped with the date and the sprint it was completed in.</summary>
    private static IResult SetStory(Req r, string? storyId, params (string Field, JsonNode? Value)[] fields)
    {
        if (r.Store.Find("ProjectStory", storyId) is not { } story)
            return Results.NotFound();
        var statusId = Str(story["statusId"]);
        foreach (var (field, value) in fields.Where(f => f.Value != null))
            story[field] = value!.DeepClone();
        LogStoryMove(r, story, statusId);
        if (Str(story["statusId"]) == ProjectStoryStatusIds.Completed && story["dateCompletedUtc"] == null)
        {
            story["dateCompletedUtc"] = DateTime.UtcNow;
            story["completedSprintId"] ??= story["sprintId"]?.DeepClone();
        }
        return Results.Json(StoryView(r.Store, story));
    }

    private static IResult SetStoryFromQuery(Req r, string field, string key) =>
        SetStory(r, Query(r, "storyId"), (field, Query(r, key) is { } value ? JsonValue.Create(value) : null));

    private static IResult MultiEditStories(Req r)
    {
        foreach (var id in r.Body?["storyIds"]?.AsArray().Select(Str) ?? [])
            SetStory(r, id, ("epicId", r.Body!["epicId"]), ("sprintId", r.Body["sprintId"]), ("statusId", r.Body["statusId"]));
        return Results.Ok();
    }

    /// <summary>The power table's rows: the stories of the project, ticket or post, filtered by epics, sprints, statuses and search text.</summary>
    private static IResult PowerTableRows(Req r)
    {
        var f = r.Body!;
        var stories = Str(f["ticketId"]) is { } ticketId ? StoriesOf(r, "ticketId", ticketId)
            : Str(f["projectPostId"]) is { } postId ? StoriesOf(r, "projectPostId", postId) : StoriesOf(r, "projectId", Str(f["projectId"]));
        bool In(string key, JsonNode? value) => f[key] is not JsonArray { Count: > 0 } list || list.Any(x => Str(x) == Str(value));
        return Results.Json(stories.Where(s => In("epicIds", s["epicId"]) && In("sprintIds", s["sprintId"]) && In("statusIds", s["statusId"])
                && (Str(f["searchText"]) is not { } search || Str(s["name"])?.Contains(search, StringComparison.OrdinalIgnoreCase) == true))
            .Select(s => StoryView(r.Store, s)).Select(s => new JsonObject
            {
                ["projectId"] = Str(s["projectId"]), ["epicId"] = Str(s["epicId"]), ["epicName"] = Str(s["epicName"]), ["sprintId"] = Str(s["sprintId"]),
                ["sprintName"] = Str(s["sprintName"]), ["assignedToId"] = Str(s["assignedToId"]), ["assignedToName"] = Str(s["assignedToName"]),
                ["statusId"] = Str(s["statusId"]), ["statusName"] = Str(s["statusName"]), ["storyId"] = Str(s["id"]), ["storyName"] = Str(s["name"]),
                ["estimatedHours"] = s["estimatedHours"]?.DeepClone(), ["actualHours"] = s["actualHours"]?.DeepClone(),
            }).ToList());
    }

    private static IResult SavePowerTableStory(Req r)
    {
        var row = r.Body!;
        if (Str(row["storyId"]) is { } storyId)
        {
            LogStory(r, storyId, "updated this story");
            return SetStory(r, storyId, ("name", row["storyName"]), ("epicId", row["epicId"]), ("statusId", row["statusId"]), ("sprintId", row["sprintId"]),
                ("assignedToId", row["assignedToId"]), ("estimatedHours", row["estimatedHours"]), ("actualHours", row["actualHours"]));
        }
        var epic = r.Store.Find("ProjectEpic", Str(row["epicId"]));
        var project = r.Store.Find("Project", Str(epic?["projectId"]));
        return SaveStory(r with
        {
            Body = new JsonObject(Store.NodeOptions)
            {
                ["name"] = Str(row["storyName"]), ["epicId"] = Str(row["epicId"]), ["projectId"] = Str(epic?["projectId"]), ["clientId"] = Str(project?["clientId"]),
                ["statusId"] = Str(row["statusId"]), ["sprintId"] = Str(row["sprintId"]), ["assignedToId"] = Str(row["assignedToId"]),
                ["estimatedHours"] = row["estimatedHours"]?.DeepClone(), ["actualHours"] = row["actualHours"]?.DeepClone(), ["isActive"] = true,
            }
        });
    }

    /// <summary>Top-level comments of the record named by the query (or the replies of a comment), each with its replies, newest first.</summary>
    private static IResult Comments(Req r, string collection, string field)
    {
        var comments = r.Store[collection].Select(c => View(r.Store, collection, c, null)).ToList();
        var parentId = Query(r, "commentId");
        JsonObject WithReplies(JsonObject c)
        {
            c["replies"] = new JsonArray(comments.Where(x => Str(x["parentCommentId"]) == Str(c["id"])).Select(x => (JsonNode)WithReplies((JsonObject)x.DeepClone())).ToArray());
            return c;
        }
        return Results.Json(comments.Where(c => parentId != null ? Str(c["parentCommentId"]) == parentId
                : Str(c["parentCommentId"]) == null && Str(c[field]) == Query(r, field))
            .OrderByDescending(c => (DateTime?)c["dateCreatedUtc"]).Select(WithReplies).ToList());
    }

    /// <summary>The company users (no client) as a selector.</summary>
    private static IResult CompanyUsers(Req r) => Results.Json(CompanyUserRecords(r.Store).Select(u => new DropdownItem { Name = Store.NameOf(u)!, Value = Store.Id(u)! }));

    /// <summary>The active company users (no client), by name.</summary>
    private static IEnumerable<JsonObject> CompanyUserRecords(Store store) => store["User"].Where(u => Str(u["clientId"]) == null && u["isActive"]?.GetValueKind() != JsonValueKind.False
            && (u["accountTypes"] as JsonArray)?.Any(a => Str(a) == AccountType.CompanyUser) != false)
        .OrderBy(Store.NameOf);

    /// <summary>Tags are kept once per name; a story or epic tag names its tag.</summary>
    private static IResult CreateTag(Req r, string collection)
    {
        var posted = r.Body!.AsObject();
        var name = Str(posted["tagName"]);
        var tag = r.Store["Tag"].FirstOrDefault(t => string.Equals(Str(t["name"]), name, StringComparison.OrdinalIgnoreCase))
            ?? r.Store.Save("Tag", new JsonObject(Store.NodeOptions) { ["name"] = name }, r.UserId, r.TenantId);
        posted["tagId"] = Store.Id(tag);
        posted["tagName"] = Str(tag["name"]);
        return Results.Json(r.Store.Save(collection, posted, r.UserId, r.TenantId));
    }

    private static IResult DeleteTags(Req r, string collection, string field)
    {
        r.Store[collection].RemoveAll(t => Str(t[field]) == Query(r, field));
        return Results.Ok();
    }
}
