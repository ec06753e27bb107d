// Stand-in for the QuareVex server (host): the sprint review routes the convention does not answer: reviews of a project's sprints, their details (stories, tickets, tasks, feedback) with the saved selection and order, feedback items that may create a story, a plain PDF of the selected items, and delivery (nothing is mailed).
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Constants.SprintReviews;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.SprintReviews;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>The project's sprints that have no review of it yet.</summary>
    private static IResult AvailableReviewSprints(Req r) =>
        Selectors(r.Store["Sprint"].Where(s => !r.Store["SprintReview"].Any(v => SowText(v["projectId"]) == SowQuery(r, "projectId") && SowText(v["sprintId"]) == Store.Id(s))).Select(AsSprint));

    private static IResult ReviewedSprints(Req r) =>
        Selectors(r.Store["Sprint"].Where(s => r.Store["SprintReview"].Any(v => SowText(v["clientId"]) == SowQuery(r, "clientId") && SowText(v["sprintId"]) == Store.Id(s))).Select(AsSprint));

    /// <summary>A review keeps its project's client; values not posted (null) stay as stored. The answer is the id as text.</summary>
    private static IResult SaveSprintReview(Req r)
    {
        var posted = r.Body!.AsObject();
        foreach (var (key, _) in posted.Where(p => p.Value == null).ToList())
            posted.Remove(key);
        if (SowText(posted["projectId"]) is { } projectId)
            posted["clientId"] = r.Store.Find("Project", projectId)?["clientId"]?.DeepClone();
        return Results.Text(Store.Id(r.Store.Save("SprintReview", posted, r.UserId, r.TenantId)));
    }

    private static JsonObject ReviewStory(Store store, JsonObject story)
    {
        var view = View(store, "ProjectStory", story, null);
        view["epicStoryId"] = Store.Id(story);
        view["statusName"] = store.NameOf("ProjectStoryStatus", SowText(story["statusId"]));
        return view;
    }

    /// <summary>The review with the project's stories in its sprint or not completed, the next sprint's stories, the sprint's tickets and tasks of the project, and its feedback items.</summary>
    private static SprintReviewDetailsModel? ReviewDetails(Store store, string? id)
    {
        if (store.Find("SprintReview", id) is not { } review)
            return null;
        var details = View(store, "SprintReview", review, null).Deserialize<SprintReviewDetailsModel>(Store.Json)!;
        var project = store.Find("Project", details.ProjectId);
        details.ProjectName = project == null ? null! : Store.NameOf(project)!;
        details.ClientId ??= SowText(project?["clientId"])!;
        var start = (DateTime?)store.Find("Sprint", details.SprintId)?["start"];
        var next = store["Sprint"].Where(s => (DateTime?)s["start"] > start).MinBy(s => (DateTime?)s["start"]);
        details.NextSprintId = next == null ? null! : Store.Id(next)!;
        details.NextSprintName = next == null ? null! : Store.NameOf(next)!;
        var stories = store["ProjectStory"].Where(s => SowText(s["projectId"]) == details.ProjectId).ToList();
        details.Stories = stories.Where(s => SowText(s["sprintId"]) == details.SprintId || SowText(s["statusId"]) != ProjectStoryStatusIds.Completed)
            .Select(s => ReviewStory(store, s).Deserialize<ProjectStoryEditModel>(Store.Json)!).OrderBy(s => s.StoryNumber).ToList();
        details.NextSprintStories = stories.Where(s => next != null && SowText(s["sprintId"]) == Store.Id(next))
            .Select(s => ReviewStory(store, s).Deserialize<ProjectStoryEditModel>(Store.Json)!).ToList();
        List<T> OfSprint<T>(string collection) => store[collection].Where(x => SowText(x["projectId"]) == details.ProjectId && SowText(x["sprintId"]) == details.SprintId)
            .Select(x => x.Deserialize<T>(Store.Json)!).ToList();
        details.Tickets = OfSprint<QuareVex.Shared.Entities.Ticket>("Ticket");
        details.Tasks = OfSprint<QuareVex.Shared.Entities.EmployeeTask>("EmployeeTask");
        details.FeedbackItems = FeedbackItems(store, details.Id);
        return details;
    }

    private static List<QuareVex.Shared.Entities.SprintReviewFeedbackItem> FeedbackItems(Store store, string? reviewId) =>
        store["SprintReviewFeedbackItem"].Where(f => SowText(f["sprintReviewId"]) == reviewId).OrderBy(f => (DateTime?)f["dateCreatedUtc"])
            .Select(f => f.Deserialize<QuareVex.Shared.Entities.SprintReviewFeedbackItem>(Store.Json)!).ToList();

    /// <summary>Which ids of a list are shown: those asked for, else those saved as selected, else all.</summary>
    private static IEnumerable<T> Shown<T>(IEnumerable<T>? items, Func<T, string?> id, List<string>? asked, List<string>? saved) =>
        (items ?? []).Where(x => (asked ?? saved)?.Contains(id(x)!) != false);

    private static IResult SprintReviewGrid(Req r)
    {
        var filter = r.Body!.Deserialize<SprintReviewGridFilterModel>(Store.Json)!;
        bool In(List<string>? ids, string? id) => ids is not { Count: > 0 } || ids.Contains(id!);
        var rows = r.Store["SprintReview"].Where(v => (filter.ClientId == null || SowText(v["clientId"]) == filter.ClientId)
                && In(filter.ProjectIds, SowText(v["projectId"])) && In(filter.SprintIds, SowText(v["sprintId"])) && In(filter.StatusIds, SowText(v["statusId"])))
            .Select(v => ReviewDetails(r.Store, Store.Id(v))!).Select(d => new SprintReviewGridViewModel
            {
                SprintReviewId = d.Id, SprintId = d.SprintId, SprintName = d.SprintName, ProjectId = d.ProjectId, ProjectName = d.ProjectName,
                ClientName = r.Store.NameOf("Client", d.ClientId)!,
                NumberOfStories = Shown(d.Stories, x => x.EpicStoryId, null, d.SelectedStoryIds).Count(),
                NumberOfTickets = Shown(d.Tickets, x => x.Id, null, d.SelectedTicketIds).Count(),
                NumberOfTasks = Shown(d.Tasks, x => x.Id, null, d.SelectedTaskIds).Count(),
                NumberOfFeedbackItems = Shown(d.FeedbackItems, x => x.Id, null, d.SelectedFeedbackIds).Count(),
                StatusId = d.StatusId, StatusName = r.Store.NameOf("SprintReviewStatus", d.StatusId)!
            }).ToList();
        var request = filter.DataSourceRequest ?? new DataSourceRequest();
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }

    /// <summary>A feedback item's Title is its Name; asked to, it creates its story (in the epic, sprint and for the user given) and links it. The tenant's review pages hear of the change.</summary>
    private static IResult SaveFeedbackItem(Req r)
    {
        var posted = r.Body!.AsObject();
        posted["name"] = posted["title"]?.DeepClone();
        if (posted["createProjectStory"]?.GetValueKind() == JsonValueKind.True && SowText(posted["resultingProjectStoryId"]) == null)
        {
            var story = r.Store.Save("ProjectStory", new JsonObject(Store.NodeOptions)
            {
                ["name"] = SowText(posted["newProjectStoryTitle"]) ?? SowText(posted["title"]), ["epicId"] = SowText(posted["newProjectStoryEpicId"]),
                ["projectId"] = SowText(posted["projectId"]), ["clientId"] = r.Store.Find("Project", SowText(posted["projectId"]))?["clientId"]?.DeepClone(),
                ["sprintId"] = SowText(posted["newProjectStorySprintId"]), ["assignedToId"] = SowText(posted["newProjectStoryAssignedToId"]),
                ["statusId"] = ProjectStoryStatusIds.Planned, ["isActive"] = true,
                ["storyNumber"] = r.Store["ProjectStory"].Select(s => (long?)s["storyNumber"] ?? 0).DefaultIfEmpty().Max() + 1,
            }, r.UserId, r.TenantId);
            posted["resultingProjectStoryId"] = Store.Id(story);
            LogStory(r, Store.Id(story), "created this story");
        }
        var item = r.Store.Save("SprintReviewFeedbackItem", posted, r.UserId, r.TenantId);
        Send(r, "/sprintreviewhub", "FeedbackItemUpdate", item.Deserialize<SprintReviewFeedbackItemEditModel>(Store.Json)!);
        return Results.Json(item);
    }

    private static IResult DeleteFeedbackItem(Req r)
    {
        if (r.Store.Remove("SprintReviewFeedbackItem", SowQuery(r, "itemId")) is not { } item)
            return Results.NotFound();
        if (bool.TryParse(SowQuery(r, "deleteResultingStory"), out var deleteStory) && deleteStory)
            r.Store.Remove("ProjectStory", SowText(item["resultingProjectStoryId"]));
        Send(r, "/sprintreviewhub", "FeedbackItemUpdate", item.Deserialize<SprintReviewFeedbackItemEditModel>(Store.Json)!);
        return Results.Ok();
    }

    /// <summary>One page per review: its sprint and project, then the stories, tickets, tasks and feedback items the request shows, in the saved order.</summary>
    private static IResult SprintReviewPdf(Req r)
    {
        var lines = new List<string>();
        foreach (var ask in r.Body.Deserialize<List<SprintReviewPdfRequestModel>>(Store.Json) ?? [])
        {
            if (ReviewDetails(r.Store, ask.SprintReviewId) is not { } d)
                continue;
            IEnumerable<T> Ordered<T>(IEnumerable<T> items, Func<T, string?> id, List<string>? order) =>
                items.OrderBy(x => order?.IndexOf(id(x)!) is >= 0 and var i ? i : int.MaxValue);
            var page = new List<string> { $"Sprint Review: {d.SprintName}", $"Project: {d.ProjectName}", "" };
            void Section<T>(string title, IEnumerable<T> items, Func<T, string?> id, Func<T, string?> name, List<string>? asked, List<string>? saved, List<string>? order)
            {
                page.Add(title);
                page.AddRange(Ordered(Shown(items, id, asked, saved), id, order).Select(x => "  - " + name(x)));
                page.Add("");
            }
            Section("Stories", d.Stories, x => x.EpicStoryId, x => x.Name, ask.StoriesToShow, d.SelectedStoryIds, d.StoryIdsInOrder);
            Section("Tickets", d.Tickets, x => x.Id, x => x.Name, ask.TicketsToShow, d.SelectedTicketIds, d.TicketIdsInOrder);
            Section("To Dos", d.Tasks, x => x.Id, x => x.Name, ask.TasksToShow, d.SelectedTaskIds, d.TaskIdsInOrder);
            Section("Feedback", d.FeedbackItems, x => x.Id, x => x.Name, ask.FeedbackItemsToShow, d.SelectedFeedbackIds, d.FeedbackIdsInOrder);
            lines.AddRange(page.Chunk(45).SelectMany(c => c.Append("\f")));
        }
        return Results.Json(Pdf(lines));
    }

    /// <summary>A plain PDF of text lines in Helvetica; a form feed starts a new page.</summary>
    private static byte[] Pdf(List<string> lines)
    {
        var pages = string.Join("\n", lines).Split('\f').Select(p => p.Trim('\n')).Where(p => p.Length > 0).DefaultIfEmpty("").ToList();
        var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
        foreach (var page in pages)
        {
            var text = string.Join(" T* ", page.Split('\n').Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
            var content = $"BT /F1 12 Tf 16 TL 50 750 Td {text} ET";
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
            objects.Add($"<< /Length {Encoding.Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream");
        }
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        foreach (var (body, i) in objects.Select((o, i) => (o, i)))
        {
            offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{body}\nendobj\n");
        }
        var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    /// <summary>Each review of the mail becomes Delivered; nothing is mailed.</summary>
    private static IResult EmailSprintReview(Req r)
    {
        foreach (var ask in r.Body.Deserialize<SprintReviewEmailModel>(Store.Json)?.PdfRequestModels ?? [])
            if (r.Store.Find("SprintReview", ask.SprintReviewId) is { } review)
                review["statusId"] = SprintReviewStatusIds.Delivered;
        return Results.Ok();
    }
}
