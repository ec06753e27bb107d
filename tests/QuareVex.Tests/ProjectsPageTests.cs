/*
 * Exercises the project pages against the test host. The editor saves a project that the index
 * then lists with its client. The planner counts and sums stories, shows closed epics on request,
 * rewrites priorities after a drag and drop, and drops a deleted epic; the power table follows a
 * changed ProjectId. Records are seeded either straight into the store with Save or through the
 * api/Project/CreateProjectEpic endpoint, and each check retries up to Wait. ProjectModelsTests
 * checks the story and comment models' derived colours, messages and initials without rendering.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using AngleSharp.Dom;
using Bunit;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Projects;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Models.Projects;
using ProjectsIndex = QuareVex.Client.Pages.Projects.Index;
using Xunit;

namespace QuareVex.Tests;

// The project editor saves a project through ProjectService; the projects page lists it; the planner counts and sums its epics' stories and drops an epic deleted in its editor.
public class ProjectsPageTests : ClientPageContext
{
    /// <summary>
    /// Retry limit for every WaitForAssertion in this class.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    // The planner connects to /projectplannerhub.
    public ProjectsPageTests() : base(true)
    {
    }

    /// <summary>
    /// Finds a control by the trimmed text of its label, then by selector inside the label's
    /// parent; this relies on the label and the control sharing a parent. First throws when no
    /// label matches.
    /// </summary>
    private static IElement Labelled(IRenderedComponent<Edit> page, string label, string selector) =>
        page.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!.QuerySelector(selector)!;

    [Fact]
    public void A_project_saved_in_the_editor_is_listed_with_its_client()
    {
        Save("Client", """{ "name": "Acme", "isActive": true }""");
        var edit = Render<Edit>();
        // The client select fills asynchronously, so picking an option before Acme appears would
        // find nothing.
        edit.WaitForAssertion(() => Assert.Contains("Acme", Labelled(edit, "Client", "select").TextContent), Wait);

        Labelled(edit, "Name", "input").Change("Website Rebuild");
        var client = Labelled(edit, "Client", "select");
        // A select's Change takes the option's value, not its text.
        client.Change(client.QuerySelectorAll("option").First(o => o.TextContent == "Acme").GetAttribute("value"));
        edit.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        // Single on the stored projects confirms the save finished and made exactly one record.
        edit.WaitForAssertion(() => Assert.Single(Store["Project"]), Wait);

        // A separate render of the index reads the stored project afresh.
        var list = Render<ProjectsIndex>();
        list.WaitForAssertion(() => Assert.Contains("Website Rebuild", list.Find("table tbody").TextContent), Wait);
        Assert.Contains("Acme", list.Find("table tbody").TextContent);
    }

    [Fact]
    public void The_planner_counts_an_epics_stories_and_sums_their_incomplete_hours()
    {
        var project = Save("Project", """{ "name": "Portal", "isActive": true }""");
        var epic = Save("ProjectEpic", $$"""{ "name": "Login", "projectId": "{{project}}", "displayOrder": 0 }""");
        // Seeds one completed 5-hour story and one planned 3-hour story in the same epic.
        foreach (var (name, hours, status) in new[] { ("Sign-in form", 5, ProjectStoryStatusIds.Completed), ("Password reset", 3, ProjectStoryStatusIds.Planned) })
            Save("ProjectStory", $$"""{ "name": "{{name}}", "epicId": "{{epic}}", "projectId": "{{project}}", "estimatedHours": {{hours}}, "statusId": "{{status}}" }""");

        var planner = Render<ProjectPlanner>(p => p.Add(x => x.ProjectId, project));

        // With completed stories hidden, only Password reset counts: 3 incomplete hours, 0 of 1
        // done, and Sign-in form is not shown.
        planner.WaitForAssertion(() => Assert.Contains("3 incomplete hours", planner.Markup), Wait);
        Assert.Contains("0/1", planner.Markup);
        Assert.DoesNotContain("Sign-in form", planner.Markup);

        var showCompleted = planner.FindAll("label").First(l => l.TextContent == "Show Completed Stories").GetAttribute("for");
        // Showing completed stories brings both into the sums: 5 of 5+3=8 hours done and 1 of 2
        // stories.
        planner.Find($"#{showCompleted}").Change(true);
        planner.WaitForAssertion(() => Assert.Contains("5 / 8 hours completed", planner.Markup), Wait);
        Assert.Contains("1/2", planner.Markup);
    }

    [Fact]
    public async Task A_closed_epic_shows_once_show_closed_is_switched_on()
    {
        var project = Save("Project", """{ "name": "Portal", "isActive": true }""");
        // Epics are created through the API endpoint: Login has no status and Legacy import is
        // closed.
        foreach (var (name, status) in new[] { ("Login", null), ("Legacy import", ProjectEpicStatusIds.Closed) })
            await Services.GetRequiredService<HttpClient>().PostAsJsonAsync("api/Project/CreateProjectEpic", new ProjectEpicEditModel { Name = name, ProjectId = project, EpicStatusId = status });
        var planner = Render<ProjectPlanner>(p => p.Add(x => x.ProjectId, project));
        planner.WaitForAssertion(() => Assert.Contains(planner.FindAll("h5"), h => h.TextContent == "Login"), Wait);
        // The closed epic stays hidden by default.
        Assert.DoesNotContain(planner.FindAll("h5"), h => h.TextContent == "Legacy import");

        var showClosed = planner.FindAll("label").First(l => l.TextContent == "Show Closed").GetAttribute("for");
        planner.Find($"#{showClosed}").Change(true);

        planner.WaitForAssertion(() => Assert.Contains(planner.FindAll("h5"), h => h.TextContent == "Legacy import"), Wait);
    }

    [Fact]
    public async Task A_story_dropped_first_in_its_epic_takes_the_first_priority()
    {
        var project = Save("Project", """{ "name": "Portal", "isActive": true }""");
        var created = await Services.GetRequiredService<HttpClient>().PostAsJsonAsync("api/Project/CreateProjectEpic", new ProjectEpicEditModel { Name = "Login", ProjectId = project });
        // The new epic's id is read from the response body of the create call.
        var epic = (await created.Content.ReadFromJsonAsync<ProjectEpicEditModel>())!.EpicId;
        // The stories get generalPriority 0, 1 and 2 in list order.
        var stories = new[] { "Sign-in form", "Password reset", "Remember me" }.Select((name, i) =>
            Save("ProjectStory", $$"""{ "name": "{{name}}", "epicId": "{{epic}}", "projectId": "{{project}}", "statusId": "{{ProjectStoryStatusIds.Planned}}", "generalPriority": {{i}} }""")).ToList();
        var planner = Render<ProjectPlanner>(p => p.Add(x => x.ProjectId, project));
        planner.WaitForAssertion(() => Assert.Equal(3, planner.FindAll(".plk-dd-draggable").Count), Wait);

        // Drags the third story and drops it on the first.
        await planner.InvokeAsync(() => planner.FindAll(".plk-dd-draggable")[2].DragStart());
        await planner.InvokeAsync(() => planner.FindAll(".plk-dd-draggable")[0].Drop());

        // After the drop the stored priorities are Sign-in form 1, Password reset 2 and Remember
        // me 0: the dropped story takes 0 and the others move down one.
        planner.WaitForAssertion(() => Assert.Equal([1, 2, 0], stories.Select(id => (int?)Store.Find("ProjectStory", id)!["generalPriority"])), Wait);
    }

    [Fact]
    public void The_power_table_shows_the_project_it_is_moved_to()
    {
        // Builds two projects, each with one epic and one planned story, and keeps their ids in
        // creation order.
        var projects = new[] { ("Portal", "Sign-in form"), ("Kiosk", "Receipt printer") }.Select(x =>
        {
            var project = Save("Project", $$"""{ "name": "{{x.Item1}}", "isActive": true }""");
            var epic = Save("ProjectEpic", $$"""{ "name": "Main", "projectId": "{{project}}", "displayOrder": 0 }""");
            Save("ProjectStory", $$"""{ "name": "{{x.Item2}}", "epicId": "{{epic}}", "projectId": "{{project}}", "statusId": "{{ProjectStoryStatusIds.Planned}}" }""");
            return project;
        }).ToList();
        var table = Render<PowerTable>(p => p.Add(x => x.ProjectId, projects[0]));
        table.WaitForAssertion(() => Assert.Contains("Sign-in form", table.Find("table tbody").TextContent), Wait);

        // Re-renders the same instance with a new ProjectId, so the table must reload when the
        // parameter changes and not only on its first load.
        table.Render(p => p.Add(x => x.ProjectId, projects[1]));

        table.WaitForAssertion(() => Assert.Contains("Receipt printer", table.Find("table tbody").TextContent), Wait);
        Assert.Contains("Project PowerTable - Kiosk", table.Markup);
        // The first project's story must be gone, not just joined by the second project's story.
        Assert.DoesNotContain("Sign-in form", table.Find("table tbody").TextContent);
    }

    [Fact]
    public async Task An_epic_deleted_in_its_editor_leaves_the_planner_at_once()
    {
        var project = Save("Project", """{ "name": "Dock Portal", "isActive": true }""");
        // Scratch follows Intake in display order.
        foreach (var (name, order) in new[] { ("Intake", 0), ("Scratch", 1) })
            await Services.GetRequiredService<HttpClient>().PostAsJsonAsync("api/Project/CreateProjectEpic", new ProjectEpicEditModel { Name = name, ProjectId = project, DisplayOrder = order });
        // The message box host must be rendered for the delete confirmation to appear.
        var box = Render<HxMessageBoxHost>();
        var planner = Render<ProjectPlanner>(p => p.Add(x => x.ProjectId, project));
        planner.WaitForAssertion(() => Assert.Contains(planner.FindAll("h5"), h => h.TextContent == "Scratch"), Wait);

        // The Edit Epic icon sits in the element right after the epic's h5 heading.
        await planner.InvokeAsync(() => planner.FindAll("h5").First(h => h.TextContent == "Scratch").NextElementSibling!.QuerySelector("span[title='Edit Epic'] i")!.Click());
        planner.WaitForAssertion(() => Assert.Contains("Epic Name", planner.Markup), Wait);
        await planner.InvokeAsync(() => planner.FindAll("button").First(b => b.TextContent.Trim() == "Delete").Click());
        // The click sits inside the retried assertion because the OK button appears only after the
        // confirmation opens.
        box.WaitForAssertion(() => box.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click(), Wait);

        // The planner drops the deleted epic without being rendered again.
        planner.WaitForAssertion(() => Assert.DoesNotContain(planner.FindAll("h5"), h => h.TextContent == "Scratch"), Wait);
        Assert.Contains(planner.FindAll("h5"), h => h.TextContent == "Intake");
    }
}

/// <summary>
/// Checks the project models' derived properties directly, with no rendering context.
/// </summary>
public class ProjectModelsTests
{
    /// <summary>
    /// Each priority maps to its own colour, and a story with no priority gets the grey one.
    /// </summary>
    [Theory]
    [InlineData(ProjectStoryPriorityIds.Low, "rgba(179, 217, 169, .8)")]
    [InlineData(ProjectStoryPriorityIds.Critical, "rgba(217, 65, 46, .8)")]
    [InlineData(null, "rgba(158, 155, 155, .8)")]
    public void A_storys_border_takes_the_colour_of_its_priority(string? priorityId, string colour) =>
        Assert.Equal(colour, new ProjectStoryEditModel { PriorityId = priorityId }.BorderColor);

    [Fact]
    public void A_sprint_name_is_red_only_once_the_sprint_has_ended()
    {
        // A sprint that ended a day ago turns the name red; one that ends tomorrow, or has no end
        // date, leaves the colour empty.
        Assert.Equal("rgba(217, 65, 46, .8)", new ProjectStoryEditModel { SprintEndDate = DateTime.UtcNow.AddDays(-1) }.SprintNameColor);
        Assert.Equal("", new ProjectStoryEditModel { SprintEndDate = DateTime.UtcNow.AddDays(1) }.SprintNameColor);
        Assert.Equal("", new ProjectStoryEditModel().SprintNameColor);
    }

    [Fact]
    public void A_story_needs_an_epic_a_name_and_a_project()
    {
        var story = new ProjectStoryEditModel();
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(story, new ValidationContext(story), results, true);
        // Order sorts the messages, so the check does not depend on the order validation reports
        // them in.
        Assert.Equal(["Epic is required", "Name is required", "Project is required"], results.Select(r => r.ErrorMessage).Order());
    }

    /// <summary>
    /// Initials take the first letter of each word and ignore extra spaces; a null author gives
    /// null.
    /// </summary>
    [Theory]
    [InlineData("Sample Admin", "SA")]
    [InlineData("  Ada   Byron King ", "ABK")]
    [InlineData(null, null)]
    public void A_comment_shows_the_initials_of_its_author(string? author, string? initials) =>
        Assert.Equal(initials, new ProjectCommentViewModel { CreatedBy = author }.CreatedByInitials);
}
