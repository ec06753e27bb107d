// Stand-in for the QuareVex server (host): the marketing routes the convention does not answer (web contacts, email campaigns, their targets, attachments and sending; no mail is sent, what would be mailed is kept).
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.WebContacts;

namespace QuareVex.Server;

public static partial class Api
{
    private static IResult CreateWebContact(Req r)
    {
        r.Body!["isActive"] = true;
        r.Body["statusId"] ??= WebContactStatusIds.New;
        return Results.Json(r.Store.Save("WebContact", r.Body.AsObject(), r.UserId, r.TenantId));
    }

    private static IResult UpdateWebContactStatus(Req r)
    {
        if (r.Store.Find("WebContact", r.Body?["id"]?.ToString()) is not { } contact)
            return Results.NotFound();
        contact["statusId"] = r.Body!["statusId"]?.DeepClone();
        return Results.Json(contact);
    }

    private static IEnumerable<JsonObject> OfTemplate(Req r, string collection) => r.Store[collection].Where(x => x["templateId"]?.ToString() == r.Id);

    private static IResult EmailTemplates(Req r) => Results.Json(Filter(r.Store["EmailTemplate"], Filters(r, "EmailTemplate")).Select(t =>
    {
        var view = View(r.Store, "EmailTemplate", t, null);
        view["totalTargets"] = r.Store["EmailTemplateTarget"].Count(x => x["templateId"]?.ToString() == Store.Id(t));
        return view;
    }).ToList());

    private static IResult EmailTemplateEditModel(Req r)
    {
        if (r.Store.Find("EmailTemplate", r.Id) is not { } template)
            return Results.NotFound();
        var model = (JsonObject)template.DeepClone();
        model["fields"] ??= new JsonArray();
        return Results.Json(model);
    }

    private static IResult UpdateEmailTemplate(Req r)
    {
        r.Body!["lastModifiedById"] = r.UserId;
        return Results.Json(r.Store.Save("EmailTemplate", r.Body.AsObject(), r.UserId, r.TenantId));
    }

    private static IResult CopyEmailTemplate(Req r)
    {
        if (r.Store.Find("EmailTemplate", r.Id) is not { } template)
            return Results.NotFound();
        var copy = (JsonObject)template.DeepClone();
        foreach (var key in new[] { "id", "dateCreatedUtc", "createdById", "lastModifiedById", "dateSentUtc" })
            copy.Remove(key);
        copy["isSent"] = false;
        return Results.Text(Store.Id(r.Store.Save("EmailTemplate", copy, r.UserId, r.TenantId)));
    }

    private static IResult EmailTemplateAttachments(Req r) => Results.Json(OfTemplate(r, "EmailTemplateAttachment").Select(a =>
    {
        var view = View(r.Store, "EmailTemplateAttachment", a, null);
        view["url"] ??= $"/api/file/Download/{a["azureFileId"]}";
        return view;
    }).ToList());

    /// <summary>One target per stored record of the collection (users: those of a client): first and last name, email and company.</summary>
    private static IResult AddTargets(Req r, string collection)
    {
        if (r.Store.Find("EmailTemplate", r.Id) == null)
            return Results.NotFound();
        foreach (var x in r.Store[collection].Where(x => collection != "User" || x["clientId"] != null).ToList())
            r.Store.Save("EmailTemplateTarget", new JsonObject(Store.NodeOptions)
            {
                ["templateId"] = r.Id, ["firstName"] = (x["firstName"] ?? x["contactName"])?.DeepClone(), ["lastName"] = x["lastName"]?.DeepClone(),
                ["email"] = (x["email"] ?? x["contactEmail"])?.DeepClone(),
                ["company"] = collection == "Client" ? x["name"]?.DeepClone() : r.Store.Find("Client", x["clientId"]?.ToString())?["name"]?.DeepClone()
            }, r.UserId, r.TenantId);
        return Results.Ok();
    }

    /// <summary>Keeps what would be mailed to each address (nothing is sent).</summary>
    private static void Mail(Req r, JsonObject template, IEnumerable<string?> addresses)
    {
        foreach (var address in addresses)
        {
            Mailed(r, address, template["subject"]?.ToString());
            r.Store.Save("EmailCampaignMail", new JsonObject(Store.NodeOptions)
            {
                ["templateId"] = Store.Id(template), ["to"] = address, ["subject"] = template["subject"]?.DeepClone(), ["fields"] = template["fields"]?.DeepClone(),
                ["attachmentIds"] = new JsonArray(OfTemplate(r, "EmailTemplateAttachment").Select(a => (JsonNode?)JsonValue.Create(a["azureFileId"]?.ToString())).ToArray())
            }, r.UserId, r.TenantId);
        }
    }

    private static IResult SendEmailCampaign(Req r)
    {
        if (r.Store.Find("EmailTemplate", r.Id) is not { } template)
            return Results.NotFound();
        Mail(r, template, OfTemplate(r, "EmailTemplateTarget").Select(t => t["email"]?.ToString()));
        template["isSent"] = true;
        template["dateSentUtc"] = DateTime.UtcNow;
        return Results.Ok();
    }

    private static IResult SendTestEmail(Req r)
    {
        if (r.Store.Find("EmailTemplate", r.Id) is not { } template)
            return Results.NotFound();
        Mail(r, template, ["support@company.example"]);
        return Results.Ok();
    }
}
