// Stand-in for the QuareVex server (host): the project discussion routes (posts, replies, their files and the history of each post); changes are announced as PostUpdated on /discussionhub, posts to the tenant's group, replies and files to the post's group.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Projects;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    private static void Announce(Req r, string? group, string? postId, DiscussionPostSignalRActionEnum action) =>
        r.Http.RequestServices.GetRequiredService<IHubContext<RelayHub>>().Clients.Group($"/discussionhub:{group}").SendAsync("PostUpdated", new ProjectPostSignalRModel
        {
            PostId = postId, UserId = r.UserId, UserDisplayName = NameIn(r, "User", r.UserId), Action = action
        });

    private static void PostEvent(Req r, string? postId, string eventType) =>
        r.Store.Save("ProjectPostEvent", new JsonObject(Store.NodeOptions) { ["projectPostId"] = postId, ["sourceUserId"] = r.UserId, ["eventType"] = eventType }, r.UserId, r.TenantId);

    /// <summary>The tenant's posts (not replies), filtered as the discussion page asks, with names and reply counts.</summary>
    private static IResult ProjectPosts(Req r)
    {
        var filter = r.Body!.Deserialize<ProjectPostGridFilterModel>(Store.Json)!;
        bool In(List<string>? ids, params JsonNode?[] values) => ids is not { Count: > 0 } || values.Any(v => v is JsonArray a ? a.Any(x => ids.Contains(Str(x)!)) : ids.Contains(Str(v)!));
        var rows = r.Store["ProjectPost"].Where(p => Str(p["tenantId"]) == r.TenantId && p["parentPostId"] == null
                && In(filter.ClientIds, p["clientId"]) && In(filter.ProjectIds, p["projectId"])
                && In(filter.UserIds, p["createdById"], p["assignedCompanyUserIds"], p["assignedClientUserIds"])
                && (filter.ShowClosed || (int?)p["status"] != (int)ProjectPostStatus.Closed)
                && (filter.ShowInternal || p["isInternal"]?.GetValueKind() != JsonValueKind.True))
            .Select(p => new ProjectPostGridViewModel
            {
                Id = Store.Id(p), Title = Str(p["title"]), Body = Str(p["body"]), CreatedById = Str(p["createdById"]), CreatedByName = NameIn(r, "User", p["createdById"]),
                DateCreatedUtc = (DateTime?)p["dateCreatedUtc"], Status = (ProjectPostStatus)((int?)p["status"] ?? 0), ProjectId = Str(p["projectId"]),
                ProjectName = NameIn(r, "Project", p["projectId"]), ClientId = Str(p["clientId"]), ClientName = NameIn(r, "Client", p["clientId"]),
                ReplyCount = r.Store["ProjectPostReply"].Count(x => Str(x["projectPostId"]) == Store.Id(p)), PostNumber = (long?)p["postNumber"] ?? 0,
                IsInternal = p["isInternal"]?.GetValueKind() == JsonValueKind.True
            })
            .Where(p => string.IsNullOrEmpty(filter.SearchText) || new[] { p.Title, p.Body, p.ClientName, p.ProjectName, p.CreatedByName, p.PostNumber.ToString() }
                .Any(t => t?.Contains(filter.SearchText, StringComparison.OrdinalIgnoreCase) == true))
            .ToList();
        return Results.Json(rows.ToDataSourceResult(filter.DataSourceRequest).ToTelerikDataServerResult<object>(filter.DataSourceRequest));
    }

    private static IResult SavePost(Req r)
    {
        var posted = r.Body!.AsObject();
        var stored = r.Store.Find("ProjectPost", Str(posted["id"]));
        if (stored == null)
        {
            posted["tenantId"] = r.TenantId;
            posted["postNumber"] = r.Store["ProjectPost"].Where(p => Str(p["tenantId"]) == r.TenantId).Select(p => (long?)p["postNumber"] ?? 0).DefaultIfEmpty().Max() + 1;
        }
        var status = (int?)stored?["status"];
        var post = r.Store.Save("ProjectPost", posted, r.UserId, r.TenantId);
        if (stored == null)
        {
            PostEvent(r, Store.Id(post), "Post Created");
            Announce(r, r.TenantId, Store.Id(post), DiscussionPostSignalRActionEnum.PostCreated);
        }
        else if (status != (int?)post["status"])
            PostEvent(r, Store.Id(post), (int?)post["status"] == (int)ProjectPostStatus.Closed ? "Post Closed" : "Post Opened");
        return Results.Json(post);
    }

    private static IResult DeletePost(Req r)
    {
        if (r.Store.Remove("ProjectPost", r.Id) is not { } post)
            return Results.NotFound();
        Announce(r, r.TenantId, Store.Id(post), DiscussionPostSignalRActionEnum.PostDeleted);
        return Results.Ok();
    }

    /// <summary>Reading a post records its first view by the reader.</summary>
    private static IResult ReadPost(Req r)
    {
        if (r.Store.Find("ProjectPost", Query(r, "postId")) is not { } post)
            return Results.NotFound();
        if (!r.Store["ProjectPostEvent"].Any(e => Str(e["projectPostId"]) == Store.Id(post) && Str(e["sourceUserId"]) == r.UserId && Str(e["eventType"]) == "Post Viewed"))
            PostEvent(r, Store.Id(post), "Post Viewed");
        var model = (JsonObject)post.DeepClone();
        model["createdByName"] = NameIn(r, "User", post["createdById"]);
        return Results.Json(model);
    }

    private static IResult SaveReply(Req r)
    {
        var isNew = r.Store.Find("ProjectPostReply", Str(r.Body?["id"])) == null;
        var reply = r.Store.Save("ProjectPostReply", r.Body!.AsObject(), r.UserId, r.TenantId);
        if (isNew)
            PostEvent(r, Str(reply["projectPostId"]), "Reply Added");
        Announce(r, Str(reply["projectPostId"]), Str(reply["projectPostId"]), isNew ? DiscussionPostSignalRActionEnum.ReplyCreated : DiscussionPostSignalRActionEnum.ReplyUpdated);
        return Results.Json(reply);
    }

    private static IResult DeleteReply(Req r)
    {
        if (r.Store.Remove("ProjectPostReply", r.Id) is not { } reply)
            return Results.NotFound();
        Announce(r, Str(reply["projectPostId"]), Str(reply["projectPostId"]), DiscussionPostSignalRActionEnum.ReplyDeleted);
        return Results.Ok();
    }

    private static IEnumerable<JsonObject> PostFiles(Req r, string collection, string parentField, string? parentId) =>
        r.Store[collection].Where(f => Str(f[parentField]) == parentId).Select(f => View(r.Store, collection, f, null));

    private static IResult Replies(Req r) => Results.Json(r.Store["ProjectPostReply"].Where(x => Str(x["projectPostId"]) == Query(r, "parentPostId")).OrderBy(x => (DateTime?)x["dateCreatedUtc"])
        .Select(x =>
        {
            var view = (JsonObject)x.DeepClone();
            view["createdByName"] = NameIn(r, "User", x["createdById"]);
            view["files"] = new JsonArray(PostFiles(r, "ProjectPostReplyFile", "projectPostReplyId", Store.Id(x)).ToArray<JsonNode>());
            return view;
        }).ToList());

    /// <summary>A file added to a post (or to one of its replies) is announced to the post's group.</summary>
    private static IResult SavePostFile(Req r, string collection)
    {
        var file = r.Store.Save(collection, r.Body!.AsObject(), r.UserId, r.TenantId);
        var postId = Str(file["projectPostId"]) ?? Str(r.Store.Find("ProjectPostReply", Str(file["projectPostReplyId"]))?["projectPostId"]);
        PostEvent(r, postId, "File Added");
        Announce(r, postId, postId, DiscussionPostSignalRActionEnum.PostFileAdded);
        return Results.Json(file);
    }

    private static IResult DeletePostFile(Req r, string collection)
    {
        if (r.Store.Remove(collection, r.Id) is not { } file)
            return Results.NotFound();
        var postId = Str(file["projectPostId"]) ?? Str(r.Store.Find("ProjectPostReply", Str(file["projectPostReplyId"]))?["projectPostId"]);
        Announce(r, postId, postId, DiscussionPostSignalRActionEnum.PostFileDeleted);
        return Results.Ok();
    }

    private static IResult PostEvents(Req r) => Results.Json(r.Store["ProjectPostEvent"].Where(e => Str(e["projectPostId"]) == Query(r, "postId")).OrderBy(e => (DateTime?)e["dateCreatedUtc"])
        .Select(e => new ProjectPostEventViewModel
        {
            Id = Store.Id(e), DateCreatedUtc = (DateTime)e["dateCreatedUtc"]!, SourceUserId = Str(e["sourceUserId"]), SourceUserName = NameIn(r, "User", e["sourceUserId"]), EventType = Str(e["eventType"])
        }).ToList());
}
