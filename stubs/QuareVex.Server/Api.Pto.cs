// Stand-in for the QuareVex server (host): time-off requests, scoped to their employee unless the signed-in user may approve them, and stamped with who asked and who decided.
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Permission;

namespace QuareVex.Server;

public static partial class Api
{
    private static bool ApprovesPto(Req r) => r.User.HasClaim(ClaimType.Permission, Permissions.HumanResources.ApprovePto);

    private static IResult PtoRequestGrid(Req r)
    {
        if (!ApprovesPto(r) && r.Body is JsonObject filter)
            filter["employeeUserId"] = r.UserId;
        return Convention(r);
    }

    private static IResult CreatePtoRequest(Req r)
    {
        if (r.Body is not JsonObject posted)
            return Results.BadRequest();
        posted["employeeUserId"] = r.UserId;
        posted["employeeName"] = r.Store.NameOf("User", r.UserId);
        posted["dateSubmitted"] = DateTime.UtcNow;
        return Convention(r);
    }

    /// <summary>Turning Approved or Denied on records the signed-in user as the one who decided.</summary>
    private static IResult UpdatePtoRequest(Req r)
    {
        if (r.Body is not JsonObject posted || r.Store.Find("PtoRequest", Store.Id(posted)) is not { } stored)
            return Results.BadRequest();
        static bool On(JsonNode? flag) => flag?.GetValueKind() == JsonValueKind.True;
        if (On(posted["isApproved"]) && !On(stored["isApproved"]) || On(posted["isDenied"]) && !On(stored["isDenied"]))
        {
            posted["approvedOrDeniedById"] = r.UserId;
            posted["approvedOrDeniedByName"] = r.Store.NameOf("User", r.UserId);
        }
        return Convention(r);
    }
}
