// Stand-in for the QuareVex server (host): the global search routes: stories found by number, name or description within the chosen clients, projects and sprints.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Storyboard;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    private static IResult StoriesGlobalSearchGrid(Req r)
    {
        var f = r.Body!;
        var request = f["dataSourceRequest"]?.Deserialize<DataSourceRequest>(Store.Json) ?? new DataSourceRequest();
        var search = Str(f["searchText"]);
        bool In(string key, string? value) => f[key] is not JsonArray { Count: > 0 } list || list.Any(x => Str(x) == value);
        var rows = r.Store["ProjectStory"].Select(s => StoryView(r.Store, s))
            .Where(s => In("clientIds", Str(s["clientId"]) ?? Str(r.Store.Find("Project", Str(s["projectId"]))?["clientId"]))
                && In("projectIds", Str(s["projectId"])) && In("sprintIds", Str(s["sprintId"]))
                && (search == null || new[] { s["storyNumber"], s["name"], s["description"] }.Any(t => Str(t)?.Contains(search, StringComparison.OrdinalIgnoreCase) == true)))
            .Select(s => s.Deserialize<StoryboardGlobalSearchGridViewModel>(Store.Json)!).ToList();
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }
}
