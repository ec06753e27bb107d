/*
 * Builds projects, sprints, stories and reviews in the Store and through SprintReviewService, then
 * renders the reviews list or the edit page. Review creates a draft review and returns its id
 * along with the story ids in argument order. Open renders the edit page and waits until the story
 * rows appear. Story rows and feedback rows are told apart by the text "Story ", and each row is
 * read as a name with its checkbox state. Drag fires dragstart and drop as two separate
 * dispatches.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using Blazored.LocalStorage;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Projects;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Server;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Constants.SprintReviews;
using QuareVex.Shared.Models.SprintReviews;
using Xunit;

namespace QuareVex.Tests;

// A review of a project's sprint, edited on its page: feedback items quick-added, stories chosen and ordered, kept by a reload.
public class SprintReviewsPageTests : ClientPageContext
{
    /// <summary>
    /// Local storage and UseSilentHubHost are set up in the constructor, before any test renders a
    /// page.
    /// </summary>
    public SprintReviewsPageTests()
    {
        Services.AddBlazoredLocalStorage();
        UseSilentHubHost();
    }

    /// <summary>
    /// Rendering these pages can take longer, so this class waits up to 30 seconds.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Resolved from Services on every use.
    /// </summary>
    private SprintReviewService Reviews => Services.GetRequiredService<SprintReviewService>();

    /// <summary>A project with the given stories in its sprint, and a draft review of that sprint.</summary>
    private async Task<(string ReviewId, List<string> StoryIds)> Review(params string[] stories)
    {
        // The sprint starts three days before today.
        var sprint = Store.Save("Sprint", new JsonObject { ["name"] = "Sprint 1", ["start"] = DateTime.Today.AddDays(-3) }, null, null);
        var project = Store.Save("Project", new JsonObject { ["name"] = "Website Rebuild" }, null, null);
        // Stories are Planned, linked to the project and sprint, and numbered from 1 in argument
        // order.
        var ids = stories.Select((name, i) => Store.Id(Store.Save("ProjectStory", new JsonObject
        {
            ["name"] = name, ["projectId"] = Store.Id(project), ["sprintId"] = Store.Id(sprint), ["statusId"] = ProjectStoryStatusIds.Planned, ["storyNumber"] = i + 1
        }, null, null))!).ToList();
        var created = await Reviews.CreateSprintReview(new SprintReviewAddEditModel { ProjectId = Store.Id(project)!, SprintId = Store.Id(sprint)!, StatusId = SprintReviewStatusIds.Draft });
        // The body of the create response is the new review's id.
        return (await created.Content.ReadAsStringAsync(), ids);
    }

    private IRenderedComponent<EditSprintReview> Open(string reviewId, int rows)
    {
        var page = Render<EditSprintReview>(p => p.Add(x => x.SprintReviewId, reviewId));
        // Waits until exactly that many story rows exist, so the caller sees a fully loaded page.
        page.WaitForAssertion(() => Assert.Equal(rows, StoryRows(page).Count), Wait);
        return page;
    }

    /// <summary>
    /// Rows are split by their text, so feedback titles must not contain "Story ".
    /// </summary>
    private static List<AngleSharp.Dom.IElement> StoryRows(IRenderedComponent<EditSprintReview> page) =>
        page.FindAll("tr[draggable]").Where(r => r.TextContent.Contains("Story ")).ToList();

    /// <summary>
    /// Takes the first character after "Story " ("Story A" gives "A") together with whether the
    /// checkbox carries a checked attribute.
    /// </summary>
    private static List<(string, bool)> Stories(IRenderedComponent<EditSprintReview> page) =>
        StoryRows(page).Select(r => (r.TextContent.Split("Story ")[1].Trim()[..1], r.QuerySelector("input[type=checkbox]")!.HasAttribute("checked"))).ToList();

    private static List<AngleSharp.Dom.IElement> FeedbackRows(IRenderedComponent<EditSprintReview> page) =>
        page.FindAll("tr[draggable]").Where(r => !r.TextContent.Contains("Story ")).ToList();

    /// <summary>
    /// The second cell holds the feedback title.
    /// </summary>
    private static List<(string, bool)> Feedback(IRenderedComponent<EditSprintReview> page) =>
        FeedbackRows(page).Select(r => (r.QuerySelectorAll("td")[1].TextContent.Trim(), r.QuerySelector("input[type=checkbox]")!.HasAttribute("checked"))).ToList();

    private static async Task Drag(IRenderedComponent<EditSprintReview> page, int from, int to)
    {
        await page.InvokeAsync(() => StoryRows(page)[from].DragStart());
        // The rows are found again after the dragstart, because it may have re-rendered the table.
        await page.InvokeAsync(() => StoryRows(page)[to].Drop());
    }

    /// <summary>A client with a project per name, each with a draft review of one sprint.</summary>
    private async Task<(string ClientId, List<string> ProjectIds)> ClientReviews(params string[] projects)
    {
        var client = Save("Client", """{ "name": "Acme", "isActive": true }""");
        var sprint = Save("Sprint", """{ "name": "Sprint 1" }""");
        // The $$ raw string interpolates {{name}} and {{client}} while single braces stay literal
        // JSON.
        var ids = projects.Select(name => Save("Project", $$"""{ "name": "{{name}}", "clientId": "{{client}}" }""")).ToList();
        foreach (var project in ids)
            await Reviews.CreateSprintReview(new SprintReviewAddEditModel { ProjectId = project, SprintId = sprint, StatusId = SprintReviewStatusIds.Draft });
        return (client, ids);
    }

    [Fact]
    public async Task The_reviews_list_follows_a_change_of_project()
    {
        var (client, projects) = await ClientReviews("Website Rebuild", "Mobile App");
        var page = Render<SprintReviews>(p => p.Add(x => x.ClientId, client).Add(x => x.ProjectId, projects[0]));
        page.WaitForAssertion(() => Assert.Contains("Website Rebuild", page.Find("table tbody").TextContent), Wait);

        // Sets new parameters on the same component instance rather than rendering a new one.
        page.Render(p => p.Add(x => x.ClientId, client).Add(x => x.ProjectId, projects[1]));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Mobile App", page.Find("table tbody").TextContent);
            Assert.DoesNotContain("Website Rebuild", page.Find("table tbody").TextContent);
        }, Wait);
    }

    [Fact]
    public async Task Clear_empties_the_sprint_chosen_in_the_reviews_list()
    {
        var (client, projects) = await ClientReviews("Website Rebuild");
        var page = Render<SprintReviews>(p => p.Add(x => x.ClientId, client).Add(x => x.ProjectId, projects[0]));
        // The Sprints field is found by its label. WaitForElement is needed because the label
        // appears only after loading.
        var sprints = "#" + page.WaitForElement("label:contains('Sprints')", Wait).GetAttribute("for");
        // The sprint picker stays disabled until its options have loaded.
        page.WaitForAssertion(() => Assert.False(page.Find(sprints).HasAttribute("disabled")), Wait);
        await page.InvokeAsync(() => page.Find(sprints).Click());
        await page.InvokeAsync(() => page.FindAll("li label").Single(l => l.TextContent == "Sprint 1").QuerySelector("input")!.Change(true));
        page.WaitForAssertion(() => Assert.Equal("Sprint 1", page.Find(sprints).TextContent), Wait);

        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Clear").Click());

        // After Clear, the picker shows "-all sprints-" instead of the chosen sprint.
        page.WaitForAssertion(() => Assert.Equal("-all sprints-", page.Find(sprints).TextContent), Wait);
    }

    [Fact]
    public async Task A_quick_added_item_lists_and_a_reload_keeps_the_saved_selection_and_order()
    {
        var (reviewId, ids) = await Review("Story A", "Story B");
        var page = Open(reviewId, 2);

        // The quick-add input is found through the label that contains "quick add".
        await page.InvokeAsync(() => page.Find("#" + page.FindAll("label").First(l => l.TextContent.Contains("quick add")).GetAttribute("for")).Change("Bigger logo"));
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tr[draggable]"), r => r.TextContent.Contains("Bigger logo")), Wait);

        await page.InvokeAsync(() => StoryRows(page)[0].QuerySelector("input[type=checkbox]")!.Change(false));
        // Stories start selected, so only A is unchecked after the change.
        page.WaitForAssertion(() => Assert.Equal([("A", false), ("B", true)], Stories(page)), Wait);
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click());
        // Save writes selectedStoryIds on the stored review.
        page.WaitForAssertion(() => Assert.NotNull(Store.Find("SprintReview", reviewId)!["selectedStoryIds"]), Wait);

        var again = Open(reviewId, 2);
        await Drag(again, 0, 1);
        // The drag alone stores the new order, with no Save. B's id is now first in
        // storyIdsInOrder.
        again.WaitForAssertion(() => Assert.Equal(ids[1], Store.Find("SprintReview", reviewId)!["storyIdsInOrder"]![0]!.ToString()), Wait);

        var reloaded = Open(reviewId, 2);
        // A fresh render keeps both the saved selection and the dragged order, and the quick-added
        // item too.
        Assert.Equal([("B", true), ("A", false)], Stories(reloaded));
        Assert.Contains("Bigger logo", reloaded.Markup);
    }

    [Fact]
    public async Task A_quick_added_feedback_item_keeps_the_earlier_items_selection_and_order()
    {
        var (reviewId, _) = await Review("Story A");
        foreach (var title in new[] { "Faster search", "Darker header" })
            await Reviews.CreateFeedbackItem(new SprintReviewFeedbackItemEditModel { Title = title, SprintReviewId = reviewId });
        var page = Open(reviewId, 1);
        page.WaitForAssertion(() => Assert.Equal(["Faster search", "Darker header"], Feedback(page).Select(f => f.Item1)), Wait);

        // Dragging the second feedback row onto the first swaps the two titles.
        await page.InvokeAsync(() => FeedbackRows(page)[1].DragStart());
        await page.InvokeAsync(() => FeedbackRows(page)[0].Drop());
        page.WaitForAssertion(() => Assert.Equal(["Darker header", "Faster search"], Feedback(page).Select(f => f.Item1)), Wait);
        // After the swap, index 1 is "Faster search", so that item is unchecked.
        await page.InvokeAsync(() => FeedbackRows(page)[1].QuerySelector("input[type=checkbox]")!.Change(false));
        await page.InvokeAsync(() => page.Find("#" + page.FindAll("label").First(l => l.TextContent.Contains("quick add")).GetAttribute("for")).Change("Bigger logo"));
        await page.InvokeAsync(() => page.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click());

        // The new item is appended checked, and the earlier items keep their order and selection.
        page.WaitForAssertion(() => Assert.Equal([("Darker header", true), ("Faster search", false), ("Bigger logo", true)], Feedback(page)), Wait);
    }

    [Fact]
    public async Task Without_a_saved_selection_all_stories_are_selected_and_a_saved_order_comes_first()
    {
        var (reviewId, ids) = await Review("Story A", "Story B");
        // Only an order is saved, with no selection, so every story shows as selected in that
        // order.
        await Reviews.UpdateSprintReview(new SprintReviewAddEditModel { Id = reviewId, StoryIdsInOrder = [ids[1], ids[0]] });

        Assert.Equal([("B", true), ("A", true)], Stories(Open(reviewId, 2)));
    }

    [Fact]
    public async Task A_row_dropped_after_a_lower_row_moves_behind_it()
    {
        var (reviewId, _) = await Review("Story A", "Story B", "Story C", "Story D");
        var page = Open(reviewId, 4);

        // Row 0 (A) is dropped on row 2 (C). A lands after C, giving B, C, A, D.
        await Drag(page, 0, 2);

        page.WaitForAssertion(() => Assert.Equal(["B", "C", "A", "D"], Stories(page).Select(s => s.Item1)), Wait);
    }
}

public class SprintReviewModelsTests
{
    /// <summary>
    /// Validates every property, not only the required ones, and returns the messages in the order
    /// the validator reports them.
    /// </summary>
    private static List<string?> Errors(object model)
    {
        var errors = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), errors, true);
        return errors.Select(e => e.ErrorMessage).ToList();
    }

    [Fact]
    public void Review_NeedsSprintAndStatus_FeedbackItemNeedsTitle()
    {
        // An empty review yields the sprint and status messages. An empty feedback item yields
        // only the name message.
        Assert.Equal(["Select a sprint", "Select a status"], Errors(new SprintReviewAddEditModel()));
        Assert.Equal(["Name is required"], Errors(new SprintReviewFeedbackItemEditModel()));
    }
}
