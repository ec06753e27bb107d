// Stand-in for the QuareVex server (host): Google Drive is not called; a client's (project's) files are the docs kept in its GoogleDriveFolderId, as Drive would list them.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Google;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    private static IResult FolderDocs(Req r, string owner)
    {
        var filter = r.Body!.AsObject();
        var folderId = r.Store.Find(owner, filter[owner.ToLowerInvariant() + "Id"]?.ToString())?["googleDriveFolderId"]?.ToString();
        var request = filter["dataSourceRequest"].Deserialize<DataSourceRequest>(Store.Json)!;
        var docs = Filter(r.Store["GoogleDoc"].Where(d => folderId != null && d["folderId"]?.ToString() == folderId), filter.Where(p => p.Key is not ("clientId" or "projectId")))
            .Select(d => View(r.Store, "GoogleDoc", d, null).Deserialize<GoogleFileGridViewModel>(Store.Json)!).ToList();
        return Results.Json(docs.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }
}
