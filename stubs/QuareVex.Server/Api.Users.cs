// Stand-in for the QuareVex server (host): a user's permissions, kept on the user's record (sign-in and impersonation carry them as claims).
using System.Text.Json.Nodes;
using QuareVex.Shared.Models.Permissions;

namespace QuareVex.Server;

public static partial class Api
{
    private static IResult UserPermissions(Req r) => r.Store.Find("User", r.Id) is { } user
        ? Results.Json((user["permissions"] as JsonArray ?? []).Select(p => new PermissionModel { UserId = Store.Id(user), ClaimType = "Permission", ClaimValue = p!.ToString() }))
        : Results.NotFound();

    private static IResult UpdateUserPermissions(Req r)
    {
        if (r.Store.Find("User", r.Id) is not { } user || r.Body is not JsonArray permissions)
            return Results.BadRequest();
        user["permissions"] = permissions.DeepClone();
        return Results.Ok();
    }
}
