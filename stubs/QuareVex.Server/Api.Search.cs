// Stand-in for the QuareVex server (host): the global search over the stored stories (with their checklist items), their comments and files, and the tickets with their comments and files.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Storyboard;
using QuareVex.Shared.Models.Tickets;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>Whether one of the values holds the posted SearchText; an empty SearchText matches everything.</summary>
    private static bool Holds(Req r, params JsonNode?[] values) =>
        Str(r.Body?["searchText"]) is not { } search || values.Any(v => Str(v)?.Contains(search, StringComparison.OrdinalIgnoreCase) == true);

    /// <summary>The stories or tickets within the posted ClientIds, ProjectIds and SprintIds (an empty list narrows nothing); a record naming no client has its project's.</summary>
    private static IEnumerable<JsonObject> InScope(Req r, string collection)
    {
        bool In(string key, string? value) => r.Body?[key] is not JsonArray { Count: > 0 } list || list.Any(x => Str(x) == value);
        return r.Store[collection].Where(x => In("clientIds", ClientOfRecord(r.Store, x)) && In("projectIds", Str(x["projectId"])) && In("sprintIds", Str(x["sprintId"])));
    }

    /// <summary>A story or ticket as a search row: its id, number, name, and its client, project, sprint and status names.</summary>
    private static JsonObject SearchRow(Req r, string collection, JsonObject x)
    {
        var row = collection == "ProjectStory" ? StoryView(r.Store, x) : View(r.Store, collection, x, null);
        row["clientName"] = NameIn(r, "Client", ClientOfRecord(r.Store, x));
        row["projectName"] = NameIn(r, "Project", x["projectId"]);
        row["sprintName"] = NameIn(r, "Sprint", x["sprintId"]);
        row["statusName"] = NameIn(r, collection == "ProjectStory" ? "ProjectStoryStatus" : "TicketStatus", x["statusId"]);
        return row;
    }

    private static IResult SearchGrid<T>(Req r, string collection)
    {
        var request = r.Body?["dataSourceRequest"]?.Deserialize<DataSourceRequest>(Store.Json) ?? new DataSourceRequest();
        var rows = InScope(r, collection).Where(x => Holds(r, x["storyNumber"] ?? x["ticketNumber"], x["name"], x["description"]))
            .Select(x => SearchRow(r, collection, x).Deserialize<T>(Store.Json)!).ToList();
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<T>(request));
    }

    /// <summary>The items (comments, files, checklist items) of the stories or tickets in scope whose field holds SearchText, each as its owner's row carrying the item.</summary>
    private static IResult SearchHits(Req r, string collection, string hit, string field, Func<JsonObject, IEnumerable<JsonObject>> itemsOf) =>
        Results.Json(InScope(r, collection).SelectMany(owner => itemsOf(owner).Where(item => Holds(r, item[field])).Select(item =>
        {
            var row = SearchRow(r, collection, owner);
            row[hit] = item;
            return row;
        })).ToList());

    /// <summary>The stored comments or files of a story or ticket as their view models read them: who wrote it and when, the file's size.</summary>
    private static IEnumerable<JsonObject> ItemsOf(Req r, string collection, string field, JsonObject owner) =>
        r.Store[collection].Where(x => Str(x[field]) == Store.Id(owner)).Select(x =>
        {
            var view = View(r.Store, collection, x, null);
            Copy(view, ("createdOn", "dateCreatedUtc"), ("createdByUserId", "createdById"), ("fileSize", "fileSizeInBytes"));
            return view;
        });

    private static IResult StoriesGlobalSearch(Req r) => SearchGrid<StoryboardGlobalSearchGridViewModel>(r, "ProjectStory");

    private static IResult StoryCommentsGlobalSearch(Req r) => SearchHits(r, "ProjectStory", "comment", "comment", s => ItemsOf(r, "ProjectStoryComment", "storyId", s));

    private static IResult StoryFilesGlobalSearch(Req r) => SearchHits(r, "ProjectStory", "file", "originalFileName", s => ItemsOf(r, "ProjectStoryFile", "storyId", s));

    private static IResult StoryTodosGlobalSearch(Req r) => SearchHits(r, "ProjectStory", "toDo", "name",
        s => (s["toDos"] as JsonArray ?? []).OfType<JsonObject>().Select(t => (JsonObject)t.DeepClone()));

    private static IResult TicketsGlobalSearch(Req r) => SearchGrid<TicketGlobalSearchGridViewModel>(r, "Ticket");

    private static IResult TicketCommentsGlobalSearch(Req r) => SearchHits(r, "Ticket", "comment", "comment", t => ItemsOf(r, "TicketComment", "ticketId", t));

    private static IResult TicketFilesGlobalSearch(Req r) => SearchHits(r, "Ticket", "file", "originalFileName", t => ItemsOf(r, "TicketFile", "ticketId", t));
}
