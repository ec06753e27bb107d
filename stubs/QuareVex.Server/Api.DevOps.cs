// Stand-in for the QuareVex server (host): Azure DevOps is not called; its team projects, repositories (each with the commits on its develop branch), pipelines and users are in seed.json, and merging develop into a release deployment keeps its commits as merged into it.
using System.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Applications;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>The commits on the develop branch of the application's repository.</summary>
    private static IEnumerable<JsonObject> DevelopCommits(Store store, string? applicationId) =>
        store.Find("DevOpsRepository", Str(store.Find("Application", applicationId)?["devOpsRepositoryId"]))?["develop"]?.AsArray().OfType<JsonObject>() ?? [];

    private static bool Merged(Store store, JsonObject deployment, JsonObject commit) =>
        store["MergedCommit"].Any(m => Str(m["deploymentId"]) == Store.Id(deployment) && Str(m["commitId"]) == Store.Id(commit));

    private static IEnumerable<JsonObject> MissingCommits(Store store, JsonObject deployment) =>
        DevelopCommits(store, Str(deployment["applicationId"])).Where(c => !Merged(store, deployment, c));

    /// <summary>The application's develop commits that no published release has merged (in Dev, but not Production).</summary>
    private static IEnumerable<JsonObject> UnpublishedCommits(Store store, string? applicationId) =>
        DevelopCommits(store, applicationId).Where(c => !store["ApplicationRelease"].Where(Published).SelectMany(Deployments)
            .Any(d => Str(d["applicationId"]) == applicationId && Merged(store, d, c)));

    private static IEnumerable<JsonObject> ReleaseDeployments(Store store, string? releaseId) =>
        store.Find("ApplicationRelease", releaseId) is { } release ? Deployments(release) : [];

    private static JsonObject? DeploymentOf(Store store, string? id) => store["ApplicationRelease"].SelectMany(Deployments).FirstOrDefault(d => Store.Id(d) == id);

    /// <summary>The release's deployments' develop commits, those merged into it or those missing.</summary>
    private static IResult ReleaseCommitGrid(Req r, bool merged) => CommitGrid<ApplicationReleaseCommitsGridViewModel>(r,
        ReleaseDeployments(r.Store, Str(r.Body?["releaseId"])).SelectMany(d => DevelopCommits(r.Store, Str(d["applicationId"]))
            .Where(c => Merged(r.Store, d, c) == merged).Select(c => (Str(d["applicationId"]), c))));

    private static IResult ApplicationCommitGrid(Req r) =>
        CommitGrid<ApplicationCommitsGridViewModel>(r, UnpublishedCommits(r.Store, Str(r.Body?["applicationId"])).Select(c => (Str(r.Body?["applicationId"]), c)));

    /// <summary>Commits as the commit grids show them, each with the name of its application.</summary>
    private static IResult CommitGrid<T>(Req r, IEnumerable<(string? ApplicationId, JsonObject Commit)> commits)
    {
        var request = r.Body!["dataSourceRequest"].Deserialize<DataSourceRequest>(Store.Json)!;
        IEnumerable rows = commits.Select(x => new JsonObject
        {
            ["deploymentApplicationName"] = r.Store.NameOf("Application", x.ApplicationId), ["commitDate"] = x.Commit["date"]?.DeepClone(),
            ["authorName"] = x.Commit["author"]?.DeepClone(), ["comment"] = x.Commit["message"]?.DeepClone()
        }.Deserialize<T>(Store.Json)).ToList();
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }

    /// <summary>Merging develop into deployments keeps their missing commits as merged.</summary>
    private static IResult MergeDevelop(Req r, List<JsonObject> deployments)
    {
        foreach (var deployment in deployments)
            foreach (var commit in MissingCommits(r.Store, deployment).ToList())
                r.Store.Save("MergedCommit", new JsonObject { ["deploymentId"] = Store.Id(deployment), ["commitId"] = Store.Id(commit) }, r.UserId, r.TenantId);
        return Results.Ok();
    }
}
