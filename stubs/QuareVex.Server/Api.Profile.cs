// Stand-in for the QuareVex server (host): the profile routes, which read and write the signed-in user's own record, and the password reset mail (stored, not sent).
using System.Text.Json.Nodes;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>Writes the posted profile onto the signed-in user's record; its name and user name follow, as the user entity takes them.</summary>
    private static IResult UpdateProfile(Req r)
    {
        if (r.Store.Find("User", r.UserId) == null || r.Body is not JsonObject posted)
            return Results.BadRequest();
        posted["id"] = r.UserId;
        posted["name"] = $"{posted["firstName"]} {posted["lastName"]}";
        posted["userName"] = posted["email"]?.DeepClone();
        r.Store.Save("User", posted, r.UserId, r.TenantId);
        return Results.Json(true);
    }

    /// <summary>The user named by userId, else the signed-in user, gets a reset mail: kept as a SendGrid message (Api.SendGrid.cs).</summary>
    private static IResult SendPasswordReset(Req r)
    {
        if (r.Store.Find("User", r.Id ?? r.UserId) is not { } user)
            return Results.NotFound();
        Mailed(r, user["email"]?.ToString(), "Reset your password");
        return Results.Ok();
    }
}
