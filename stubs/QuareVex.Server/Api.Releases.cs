// Stand-in for the QuareVex server (host): the applications and releases routes: grids, the saved application filter, release actions and the hub messages they send.
using System.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Models.ApplicationReleases;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    private static bool Published(JsonObject release) => release["publishDateUtc"] != null;

    private static IEnumerable<JsonObject> Deployments(JsonObject release) => release["deployments"]?.AsArray().OfType<JsonObject>() ?? [];

    /// <summary>Applications, each with a release while an unpublished release deploys it, and with commits while develop has some not yet published.</summary>
    private static IResult ApplicationGrid(Req r)
    {
        foreach (var application in r.Store["Application"])
        {
            application["hasCommits"] = UnpublishedCommits(r.Store, Store.Id(application)).Any();
            application["hasRelease"] = r.Store["ApplicationRelease"].Any(a => !Published(a) && Deployments(a).Any(d => d["applicationId"]?.ToString() == Store.Id(application)));
        }
        return Convention(r);
    }

    /// <summary>The signed-in user's saved application filter; an empty answer when there is none.</summary>
    private static IResult ApplicationFilter(Req r) => r.Store.Find("ApplicationFilter", r.UserId) is { } filter ? Results.Json(filter) : Results.Ok();

    private static IResult SaveApplicationFilter(Req r)
    {
        r.Body!["id"] = r.UserId;
        r.Store.Save("ApplicationFilter", r.Body.AsObject(), r.UserId, r.TenantId);
        return Results.Ok();
    }

    /// <summary>Unpublished releases (published ones with ShowPublished), of the chosen application's deployments, with their deployments counted and typed.</summary>
    private static IResult ReleaseGrid(Req r)
    {
        var filter = r.Body!.AsObject();
        var applicationId = filter["applicationId"]?.ToString();
        var showPublished = filter["showPublished"]?.GetValueKind() == JsonValueKind.True;
        var request = filter["dataSourceRequest"].Deserialize<DataSourceRequest>(Store.Json)!;
        IEnumerable items = Filter(r.Store["ApplicationRelease"], filter.Where(f => f.Key is "searchText" or "clientIds"))
            .Where(a => Published(a) == showPublished && (string.IsNullOrEmpty(applicationId) || Deployments(a).Any(d => d["applicationId"]?.ToString() == applicationId)))
            .Select(a =>
            {
                var view = View(r.Store, "ApplicationRelease", a, null);
                view["numberOfDeployments"] = Deployments(a).Count();
                view["deploymentType"] = string.Join(", ", Deployments(a).Select(d => d["deploymentType"]?.ToString()).Distinct());
                return view.Deserialize<ApplicationReleaseGridViewModel>(Store.Json);
            }).ToList();
        return Results.Json(items.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }

    /// <summary>Creates or updates a release; each new deployment gets its id.</summary>
    private static IResult SaveRelease(Req r)
    {
        var isNew = r.Store.Find("ApplicationRelease", r.Body?["id"]?.ToString()) == null;
        foreach (var deployment in Deployments(r.Body!.AsObject()).Where(d => string.IsNullOrEmpty(d["id"]?.ToString())))
            deployment["id"] = Guid.NewGuid().ToString();
        var saved = r.Store.Save("ApplicationRelease", r.Body.AsObject(), r.UserId, r.TenantId);
        if (isNew)
            Send(r, "/releasehub", "RefreshReleaseCount");
        return Results.Json(saved);
    }

    private static IResult DeleteRelease(Req r)
    {
        if (r.Store.Remove("ApplicationRelease", r.Id) == null)
            return Results.NotFound();
        Send(r, "/releasehub", "RefreshReleaseCount");
        return Results.Ok();
    }

    private static IResult ReleaseWorkItems(Req r)
    {
        if (r.Store.Find("ApplicationRelease", r.Id) is not { } release)
            return Results.NotFound();
        var testSuiteId = release["testSuiteId"]?.ToString();
        return Results.Json(new ApplicationReleaseWorkItemsModel
        {
            Notes = release["notes"]?.ToString(),
            TestSuiteId = testSuiteId,
            TestSuiteName = r.Store.NameOf("TestSuite", testSuiteId)
        });
    }

    /// <summary>The posted row with what the store knows of its builds: none, as no pipeline runs here; a publish is in progress while one is scheduled.</summary>
    private static IResult ReleaseBuildInformation(Req r)
    {
        var row = r.Body!.AsObject();
        row["isPublishInProgress"] = r.Store.Find("ApplicationRelease", row["id"]?.ToString())?["backgroundJobId"] != null;
        return Results.Json(row);
    }

    /// <summary>When "Publish tonight" would run: the release's client's publish time and zone, else the defaults.</summary>
    private static IResult ReleaseActionDetails(Req r)
    {
        if (r.Store.Find("ApplicationRelease", r.Id) is not { } release)
            return Results.NotFound();
        var client = r.Store.Find("Client", release["clientId"]?.ToString());
        var zone = client?["publishTimezone"]?.ToString();
        return Results.Json(new ReleaseActionDetailsModel
        {
            PublishDateTimeUtc = ReleaseTimePublishHelper.GetPublishTimeUtc(((DateTime?)client?["publishTime"])?.TimeOfDay, string.IsNullOrEmpty(zone) ? null : zone)
        });
    }

    /// <summary>Notify stamps the client's notification and shows the release to the client, Retract clears them; Publish Now publishes at once,
    /// Publish Tonight schedules a job that Cancel Publish removes. QA and Beta builds would run in Azure DevOps, which is not called.</summary>
    private static IResult ReleaseActions(Req r)
    {
        if (r.Store.Find("ApplicationRelease", r.Body?["releaseId"]?.ToString()) is not { } release)
            return Results.NotFound();
        bool On(string action) => r.Body![action]?.GetValueKind() == JsonValueKind.True;
        if (On("notify") || On("retractNotify"))
        {
            release["dateClientNotifiedUtc"] = On("notify") ? DateTime.UtcNow : null;
            release["isVisibleToClient"] = On("notify");
        }
        if (On("publishTonight") || On("cancelRelease"))
            release["backgroundJobId"] = On("publishTonight") ? Guid.NewGuid().ToString() : null;
        if (On("publishNow"))
        {
            release["publishDateUtc"] = DateTime.UtcNow;
            release["publishImmediately"] = true;
            release["backgroundJobId"] = null;
            Send(r, "/devopshub", "PublishCompleted", Store.Id(release)!);
            Send(r, "/releasehub", "RefreshReleaseCount");
        }
        return Results.Ok();
    }

    /// <summary>Sends a hub message to the signed-in user's tenant group on the hub at that path.</summary>
    private static void Send(Req r, string hub, string method, params object[] args) =>
        r.Http.RequestServices.GetRequiredService<IHubContext<RelayHub>>().Clients.Group($"{hub}:{r.TenantId}").SendCoreAsync(method, args);
}
