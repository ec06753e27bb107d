// Stand-in for the QuareVex server (host): the customer portal's project routes (api/customer/Project/…): the client's projects (a customer user's new project is customer-created, the only kind its planner edits), their files, comments, epics and stories, and the discussion posts, read from what the company pages write, for the signed-in customer user's client only. The other customer project routes fall through to the company routes of the same key; posts are announced as the company's are (PostUpdated on /discussionhub), replies and files to the post's group.
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Constants.UserNotifications;
using QuareVex.Shared.Models.Customers.Projects;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Server;

public static partial class Api
{
    private static readonly Dictionary<string, Func<Req, IResult>> CustomerProjectRoutes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Project/GetCustomerProjectGridModels"] = r => ClientOf(r) is { } clientId ? ProjectGrid(WithClient(r, clientId) with { Action = "GetProjectGridModels" }) : Results.NotFound(),
        ["Project/GetClientProjectsDropdowns"] = r => Results.Json(ClientProjects(r).OrderBy(Store.NameOf).Select(p => new DropdownItem { Name = Store.NameOf(p)!, Value = Store.Id(p)! })),
        ["Project/CreateProject"] = SaveCustomerProject,
        ["Project/UpdateProject"] = SaveCustomerProject,
        ["Project/GetProjectEditModelById"] = r => ClientRecord(r, "Project", r.Id) is { } project
            ? Results.Json(new CustomerProjectEditModel { ProjectId = Store.Id(project), Name = Str(project["name"]), CustomerDescription = Str(project["customerDescription"]) })
            : Results.NotFound(),
        ["Project/GetProjectDetailsModel"] = r => OfClientProject(r, r.Id, ProjectDetails),
        ["Project/GetCustomerProjectFileViewModels"] = r => OfClientProject(r, r.Id, r => Results.Json(r.Store["ProjectFile"].Where(f => Str(f["projectId"]) == r.Id).Select(f => View(r.Store, "ProjectFile", f, null)).ToList())),
        ["Project/CreateProjectFile"] = r => OfClientProject(r, Str(r.Body?["projectId"]), Convention),
        ["Project/GetProjectComments"] = r => OfClientProject(r, r.Id, r => Comments(r, "ProjectComment", "projectId")),
        ["Project/CreateProjectComment"] = r => OfClientProject(r, Str(r.Body?["projectId"]), r => Results.Json(SaveAs(r, "ProjectComment", "commentId"))),
        ["Project/GetProjectEpics"] = r => OfClientProject(r, r.Id, ProjectEpics),
        ["Project/CreateProjectEpic"] = r => OfClientProject(r, Str(r.Body?["projectId"]), r => Results.Json(SaveAs(r, "ProjectEpic", "epicId"))),
        ["Project/UpdateProjectEpicStory"] = SaveStory,
        ["Project/GetCustomerProjectStoryFileViewModels"] = r => Results.Json(r.Store["ProjectStoryFile"].Where(f => Str(f["storyId"]) == r.Id).Select(f => View(r.Store, "ProjectStoryFile", f, null)).ToList()),
        ["Project/GetProjectPosts"] = r =>
        {
            r.Body!["clientIds"] = new JsonArray(ClientOf(r));
            return ProjectPosts(r);
        },
        ["Project/CreateProjectPost"] = r => OfClientProject(r, Str(r.Body?["projectId"]), r =>
        {
            r.Body!["clientId"] = ClientOf(r);
            return SavePost(r);
        }),
        ["Project/UpdateProjectPost"] = r => ClientRecord(r, "ProjectPost", Str(r.Body?["id"])) is null ? Results.NotFound() : SavePost(r),
        ["Project/DeleteProjectPost"] = r => ClientRecord(r, "ProjectPost", r.Id) is null ? Results.NotFound() : DeletePost(r),
    };

    private static IEnumerable<JsonObject> ClientProjects(Req r) => r.Store["Project"].Where(p => ClientOf(r) is { } clientId && Str(p["clientId"]) == clientId);

    /// <summary>Answers when the project named is one of the user's client, else not found.</summary>
    private static IResult OfClientProject(Req r, string? projectId, Func<Req, IResult> answer) => ClientRecord(r, "Project", projectId) is null ? Results.NotFound() : answer(r);

    /// <summary>A new project is the client's, created by the user as customer-created; an update changes only the name and description of one of the client's.</summary>
    private static IResult SaveCustomerProject(Req r)
    {
        var posted = r.Body!.AsObject();
        var project = Str(posted["projectId"]) is { } projectId ? ClientRecord(r, "Project", projectId) : null;
        if (project == null && Str(posted["projectId"]) != null)
            return Results.NotFound();
        var saved = r.Store.Save("Project", new JsonObject(Store.NodeOptions)
        {
            ["id"] = Str(posted["projectId"]), ["name"] = Str(posted["name"]), ["customerDescription"] = Str(posted["customerDescription"])
        }, r.UserId, r.TenantId);
        if (project == null)
        {
            saved["clientId"] = ClientOf(r);
            saved["projectTypeId"] = ProjectTypeIds.CustomerCreated;
            saved["tenantId"] = r.TenantId;
            saved["isActive"] = true;
            Notify(r, saved, ActionTypes.Projects);
        }
        return Results.Json(saved);
    }
}
