// Stand-in for the QuareVex server (host): nothing is mailed; each mail a route would send is kept, per recipient, as a SendGrid message with its "Processed" event, which the SendGrid events page reads.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Sendgrid;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>Keeps what would be mailed to the address: a new message, sent by the signed-in user, with its "Processed" event.</summary>
    public static JsonObject Mailed(Req r, string? email, string? subject)
    {
        var hash = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes((email ?? "").Trim().ToLowerInvariant())));
        return r.Store.Save("SendGridEvent", new JsonObject(Store.NodeOptions)
        {
            ["email"] = email, ["subject"] = subject, ["eventType"] = "Processed", ["isActive"] = true,
            ["initiatedByUserId"] = r.UserId, ["initiatedByUserName"] = r.Store.NameOf("User", r.UserId),
            ["messageId"] = Guid.NewGuid().ToString("N"), ["internalEventId"] = Guid.NewGuid().ToString(),
            ["timestamp"] = DateTime.UtcNow, ["dateCreatedUtc"] = DateTime.UtcNow, ["tenantId"] = r.TenantId,
            ["gravatarUrl"] = $"https://www.gravatar.com/avatar/{hash}?d=identicon"
        }, r.UserId, r.TenantId);
    }

    /// <summary>One row per message of the tenant with its latest event, matched by the search text (email, subject, initiated by, message id).</summary>
    private static IResult SendGridEvents(Req r)
    {
        var request = r.Body?["dataSourceRequest"]?.Deserialize<DataSourceRequest>(Store.Json) ?? new DataSourceRequest();
        var search = r.Body?["searchText"]?.ToString();
        var rows = r.Store["SendGridEvent"].Where(e => e["tenantId"]?.ToString() == r.TenantId)
            .GroupBy(e => e["messageId"]?.ToString()).Select(m => m.MaxBy(e => (DateTime?)e["timestamp"])!)
            .Select(e => (SendGridEventViewModel)e.Deserialize(GridTypes[r.Key], Store.Json)!)
            .Where(e => string.IsNullOrEmpty(search) || new[] { e.Email, e.Subject, e.InitiatedByUserName, e.MessageId }
                .Any(t => t?.Contains(search, StringComparison.OrdinalIgnoreCase) == true))
            .ToList();
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }

    private static IResult MessageEvents(Req r) => Results.Json(r.Store["SendGridEvent"]
        .Where(e => e["messageId"]?.ToString() == r.Id && e["tenantId"]?.ToString() == r.TenantId).OrderBy(e => (DateTime?)e["timestamp"]).ToList());
}
