// Stand-in for the QuareVex server (host): the statement-of-work routes the convention does not answer: numbers, grid rows and status counts, each user's filter, epics with their stories, comments with replies, open sprints for the pickers, signing, copying and the PDF.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.StatementsOfWork;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.StatementsOfWork;

namespace QuareVex.Server;

public static partial class Api
{
    private static string? SowText(JsonNode? node) => node?.ToString() is { Length: > 0 } text ? text : null;

    private static string? SowQuery(Req r, string key) => SowText(r.Http.Request.Query[key].FirstOrDefault());

    /// <summary>Keeps a copy of the record under a new id, its model's id field (epicId, storyId…) following.</summary>
    private static JsonObject SowClone(Req r, string collection, JsonObject source, string idField, params (string Field, JsonNode? Value)[] fields)
    {
        var copy = (JsonObject)source.DeepClone();
        copy["id"] = Guid.NewGuid().ToString();
        copy[idField] = copy["id"]!.DeepClone();
        copy["dateCreatedUtc"] = null;
        foreach (var (field, value) in fields)
            copy[field] = value?.DeepClone();
        return r.Store.Save(collection, copy, r.UserId, r.TenantId);
    }

    /// <summary>Saves the posted model under the id its model names (epicId, storyId, billableId): that field stays the record's id; the answer is the id as text.</summary>
    private static IResult SowSave(Req r, string collection, string idField)
    {
        var posted = r.Body!.AsObject();
        posted["id"] = SowText(posted[idField]) ?? Guid.NewGuid().ToString();
        posted[idField] = posted["id"]!.DeepClone();
        return Results.Text(Store.Id(r.Store.Save(collection, posted, r.UserId, r.TenantId)));
    }

    private static long SowNext(Req r, string collection, string field) =>
        r.Store[collection].Select(x => long.TryParse(x[field]?.ToString(), out var n) ? n : 0).DefaultIfEmpty().Max() + 1;

    private static IResult CreateSow(Req r)
    {
        r.Body!["sowNumber"] = SowNext(r, "Sow", "sowNumber").ToString();
        r.Body["isActive"] = true;
        return Results.Text(Store.Id(r.Store.Save("Sow", r.Body.AsObject(), r.UserId, r.TenantId))!);
    }

    private static IResult GetSowFilter(Req r) => Mine(r, "SowFilter").FirstOrDefault() is { } filter ? Results.Json(filter) : Results.Text("");

    private static IResult SaveSowFilter(Req r)
    {
        var posted = r.Body!.AsObject();
        posted["userId"] = r.UserId;
        posted["id"] = Mine(r, "SowFilter").FirstOrDefault()?["id"]?.DeepClone();
        return Results.Text(Store.Id(r.Store.Save("SowFilter", posted, r.UserId, r.TenantId))!);
    }

    /// <summary>The grid rows: each statement with its names and its billables invoiced out of all.</summary>
    private static IResult SowGrid(Req r)
    {
        foreach (var sow in r.Store["Sow"])
        {
            var billables = r.Store["Billable"].Where(b => SowText(b["sowId"]) == Store.Id(sow)).ToList();
            sow["sowId"] = Store.Id(sow);
            sow["sowName"] = SowText(sow["title"]);
            sow["statusName"] = r.Store.NameOf("StatementOfWorkStatus", SowText(sow["statusId"]));
            sow["typeName"] = r.Store.NameOf("StatementOfWorkType", SowText(sow["typeId"]));
            sow["startingSprintName"] = r.Store.NameOf("Sprint", SowText(sow["startingSprintId"]));
            sow["billablesInvoiced"] = billables.Count(b => b["isInvoiced"]?.GetValueKind() == JsonValueKind.True);
            sow["totalBillables"] = billables.Count;
        }
        return Convention(r);
    }

    private static IResult SowStatusCount(Req r)
    {
        var sows = Filter(r.Store["Sow"], r.Body!.AsObject()).ToList();
        int Count(string statusId) => sows.Count(s => SowText(s["statusId"]) == statusId);
        return Results.Json(new SowCountModel
        {
            Draft = Count(StatementOfWorkStatusIds.Draft), Submitted = Count(StatementOfWorkStatusIds.Submitted), Executed = Count(StatementOfWorkStatusIds.Executed),
            Denied = Count(StatementOfWorkStatusIds.Denied), InDevelopment = Count(StatementOfWorkStatusIds.InDevelopment)
        });
    }

    private static IEnumerable<JsonObject> SowEpicsOf(Req r, string? sowId) =>
        r.Store["SowEpic"].Where(e => sowId != null && SowText(e["statementOfWorkId"]) == sowId).OrderBy(e => (int?)e["sortOrder"] ?? 0);

    private static IEnumerable<JsonObject> SowStoriesOf(Req r, string field, string? id) =>
        r.Store["SowStory"].Where(s => id != null && SowText(s[field]) == id).OrderBy(s => (int?)s["sortOrder"] ?? 0);

    /// <summary>A story as the statement lists it: its hours (none: 0), its epic and project names and the statement's hourly rate.</summary>
    private static JsonObject SowStoryView(Req r, JsonObject story)
    {
        var view = (JsonObject)story.DeepClone();
        view["estimatedHours"] ??= 0;
        view["actualHours"] ??= 0;
        var epicName = r.Store.NameOf("SowEpic", SowText(story["statementOfWorkEpicId"]));
        view["statementOfWorkEpicName"] = epicName;
        view["epicName"] = epicName;
        view["projectName"] = r.Store.NameOf("Project", SowText(story["projectId"]));
        view["hourlyRate"] = r.Store.Find("Sow", SowText(story["statementOfWorkId"]))?["hourlyRate"]?.DeepClone();
        return view;
    }

    private static JsonObject SowEpicView(Req r, JsonObject epic)
    {
        var view = (JsonObject)epic.DeepClone();
        view["stories"] = new JsonArray(SowStoriesOf(r, "statementOfWorkEpicId", Store.Id(epic)).Select(s => (JsonNode)SowStoryView(r, s)).ToArray());
        return view;
    }

    private static IResult DeleteSowEpic(Req r)
    {
        r.Store["SowStory"].RemoveAll(s => SowText(s["statementOfWorkEpicId"]) == r.Id);
        return Found(r.Store.Remove("SowEpic", r.Id));
    }

    private static IResult UpdateSowStoryHours(Req r)
    {
        if (r.Store.Find("SowStory", SowText(r.Body?["storyId"])) is not { } story)
            return Results.NotFound();
        foreach (var field in new[] { "name", "estimatedHours", "actualHours" })
            story[field] = r.Body![field]?.DeepClone();
        return Results.Ok();
    }

    /// <summary>The comments of a statement, each with its author and its replies nested.</summary>
    private static IResult SowComments(Req r)
    {
        JsonObject View(JsonObject comment)
        {
            var view = (JsonObject)comment.DeepClone();
            view["userId"] ??= comment["createdById"]?.DeepClone();
            view["userName"] = r.Store.NameOf("User", SowText(view["userId"]));
            view["dateCreated"] ??= comment["dateCreatedUtc"]?.DeepClone();
            view["replies"] = new JsonArray(r.Store["SowComment"].Where(c => SowText(c["parentCommentId"]) == Store.Id(comment)).Select(c => (JsonNode)View(c)).ToArray());
            return view;
        }
        return Results.Json(r.Store["SowComment"].Where(c => SowText(c["sowId"]) == r.Id && SowText(c["parentCommentId"]) == null)
            .OrderByDescending(c => (DateTime?)c["dateCreatedUtc"]).Select(View).ToList());
    }

    /// <summary>Nothing is mailed: the mail to each recipient is kept as the SendGrid events page reads it; the statement becomes Submitted.</summary>
    private static IResult SendSowEmail(Req r)
    {
        foreach (var email in r.Body!["targets"]?.AsArray() ?? [])
            Mailed(r, email?.ToString(), r.Body["subject"]?.ToString());
        if (r.Store.Find("Sow", SowText(r.Body["sowId"])) is { } sow)
            sow["statusId"] = StatementOfWorkStatusIds.Submitted;
        return Results.Ok();
    }

    /// <summary>A signature is kept, and the statement shows it as the company's (or the client's) signature.</summary>
    private static IResult AddSowSignature(Req r)
    {
        if (r.Store.Find("Sow", SowText(r.Body?["sowId"])) is not { } sow)
            return Results.NotFound();
        var signature = r.Store.Save("SowSignature", r.Body!.AsObject(), r.UserId, r.TenantId);
        signature["isActive"] = true;
        sow[r.Body!["isClientSignature"]?.GetValueKind() == JsonValueKind.True ? "clientSignature" : "obnoliaSignature"] = signature.DeepClone();
        return Results.Ok();
    }

    /// <summary>Copies the statement with its epics, stories and items to the chosen client and project (a new project when asked); the answer is the copy's id.</summary>
    private static IResult CopySowFromModel(Req r)
    {
        var model = r.Body.Deserialize<SowCopyModel>(Store.Json)!;
        if (r.Store.Find("Sow", model.SourceSowId) is not { } source)
            return Results.NotFound();
        var projectId = model.CreateNewProject
            ? Store.Id(r.Store.Save("Project", new JsonObject(Store.NodeOptions) { ["name"] = model.NewProjectName, ["clientId"] = model.NewSowClientId, ["isActive"] = true }, r.UserId, r.TenantId))
            : model.NewSowProjectId;
        var sow = SowClone(r, "Sow", source, "id", ("sowNumber", SowNext(r, "Sow", "sowNumber").ToString()), ("title", model.NewSowTitle ?? SowText(source["title"])),
            ("clientId", model.NewSowClientId), ("projectId", projectId), ("isActive", true), ("obnoliaSignature", null), ("clientSignature", null));
        var storyIds = new Dictionary<string, string>();
        foreach (var epic in SowEpicsOf(r, Store.Id(source)).ToList())
        {
            var epicCopy = SowClone(r, "SowEpic", epic, "epicId", ("statementOfWorkId", Store.Id(sow)), ("projectId", projectId));
            foreach (var story in SowStoriesOf(r, "statementOfWorkEpicId", Store.Id(epic)).ToList())
                storyIds[Store.Id(story)!] = Store.Id(SowClone(r, "SowStory", story, "storyId", ("statementOfWorkId", Store.Id(sow)), ("statementOfWorkEpicId", Store.Id(epicCopy)), ("projectId", projectId)))!;
        }
        foreach (var item in r.Store["SowItem"].Where(i => SowText(i["sowId"]) == Store.Id(source)).ToList())
            SowClone(r, "SowItem", item, "id", ("sowId", Store.Id(sow)));
        var selected = SowText(source["selectedStoryIdsJson"]) is { } json ? JsonSerializer.Deserialize<List<string>>(json) ?? [] : [];
        sow["selectedStoryIdsJson"] = JsonSerializer.Serialize(selected.Where(storyIds.ContainsKey).Select(id => storyIds[id]));
        return Results.Text(Store.Id(sow)!);
    }

    private static IResult OpenEnhancedSprintSelectors(Req r) =>
        Results.Json(r.Store["Sprint"].Select(AsSprint).AsQueryable().OpenSprints(true, null, 0).OrderBy(s => s.Start)
            .Select(s => new SprintEnhancedDropdownModel { Id = s.Id, Name = s.Name, SprintDateRange = $"{s.Start:MM/dd/yyyy} - {s.End:MM/dd/yyyy}" }));

    /// <summary>The statement as a one-page PDF (sent as JSON bytes): its heading, epics and stories, items and signature.</summary>
    private static IResult SowPdf(Req r)
    {
        if (r.Store.Find("Sow", r.Id) is not { } sow)
            return Results.NotFound();
        string? Name(string collection, JsonNode? id) => r.Store.NameOf(collection, SowText(id));
        var lines = new List<string> { $"Statement of Work #{sow["sowNumber"]} - {sow["title"]}", $"Client: {Name("Client", sow["clientId"])}", $"Project: {Name("Project", sow["projectId"])}", "" };
        foreach (var epic in SowEpicsOf(r, Store.Id(sow)))
        {
            lines.Add($"Epic: {epic["title"]}");
            lines.AddRange(SowStoriesOf(r, "statementOfWorkEpicId", Store.Id(epic)).Select(s => $"    {s["name"]}: {s["estimatedHours"]} h"));
        }
        foreach (var item in r.Store["SowItem"].Where(i => SowText(i["sowId"]) == Store.Id(sow)))
            lines.Add($"Item: {item["title"]} {item["quantity"]} x {(decimal?)item["rate"]:0.00} = {(decimal?)item["total"]:0.00}{(item["isMonthly"]?.GetValueKind() == JsonValueKind.True ? " monthly" : "")}");
        if (sow["obnoliaSignature"] is JsonObject signature)
            lines.Add($"Signed by {signature["typedName"]}, {signature["title"]}, {signature["dateSigned"]}");
        var text = string.Concat(lines.Select((line, i) => FormattableString.Invariant($"BT /F1 11 Tf 50 {760 - i * 16} Td ({line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET\n")));
        string[] objects = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}endstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append(CultureInfo.InvariantCulture, $"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append(CultureInfo.InvariantCulture, $"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(offset => pdf.Append(CultureInfo.InvariantCulture, $"{offset:D10} 00000 n \n"));
        pdf.Append(CultureInfo.InvariantCulture, $"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF");
        return Results.Json(Encoding.Latin1.GetBytes(pdf.ToString()));
    }
}
