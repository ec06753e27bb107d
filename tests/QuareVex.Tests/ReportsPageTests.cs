/*
 * Seeds clients, projects and completed stories in the test host's store, then checks the report
 * pages' rows and footer totals. Project and Story write JSON records through Save, with the hours
 * spliced in as raw JSON text so that null can stand for missing hours. RenderReport waits for the
 * row count and for loading to end before any total is read. Each filter step after it waits again
 * for the table to change.
 */
using Bunit;
using QuareVex.Client.Pages.Reporting;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Projects;
using Xunit;

namespace QuareVex.Tests;

// The all-projects report lists the stored stories with hour totals, narrowed by client; the daily report totals each user's completed stories.
public class ReportsPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Saves a new client with the given name and a project under it, then returns the project id;
    /// every call makes its own client, even when the name repeats.
    /// </summary>
    private string Project(string client, string project) =>
        Save("Project", $$"""{ "name": "{{project}}", "clientId": "{{Save("Client", $$"""{ "name": "{{client}}" }""")}}" }""");

    /// <summary>
    /// estimated and actual go into the JSON unquoted, so they must be number text or null. Every
    /// story is stored as completed, and the completion time is written without a zone.
    /// </summary>
    private void Story(string projectId, string name, string estimated, string actual = "null", string assignedToId = null, DateTime? completed = null) =>
        Save("ProjectStory", $$"""
            { "name": "{{name}}", "projectId": "{{projectId}}", "estimatedHours": {{estimated}}, "actualHours": {{actual}}, "assignedToId": {{(assignedToId == null ? "null" : $"\"{assignedToId}\"")}},
              "statusId": "{{ProjectStoryStatusIds.Completed}}", "dateCompletedUtc": {{(completed == null ? "null" : $"\"{completed:yyyy-MM-ddTHH:mm:ss}\"")}} }
            """);

    private IRenderedComponent<AllProjects> RenderReport(int rows)
    {
        var page = Render<AllProjects>();
        // Waiting for both the row count and the end of Loading stops the footers from being read
        // while data is still loading.
        page.WaitForAssertion(() => Assert.Equal(rows, page.FindAll("table tbody tr").Count), Wait);
        page.WaitForAssertion(() => Assert.DoesNotContain("Loading", page.Markup), Wait);
        return page;
    }

    /// <summary>
    /// In these tests, footer cell 6 holds the estimated-hours total and cell 7 the actual-hours
    /// total.
    /// </summary>
    private static string Footer(IRenderedComponent<AllProjects> page, int column) => page.FindAll("tfoot td")[column].TextContent.Trim();

    [Fact]
    public void All_projects_lists_stored_stories_with_totals_and_narrows_to_a_client()
    {
        var portal = Project("Acme", "Portal");
        Story(portal, "Login", "5", "4", DefaultUsers.SystemAdminUser.Id, DateTime.Now);
        Story(portal, "Signup", "3");
        Story(Project("Globex", "Ledger"), "Export", "2.5");

        var page = RenderReport(3);
        // Estimated 5+3+2.5 = 10.5; actual counts only Login's 4, since the other two stories have
        // null.
        Assert.Equal(("Total: 10.5", "Total: 4"), (Footer(page, 6), Footer(page, 7)));

        // Wait() blocks on the dispatched click, so the dropdown is open before its items are
        // awaited.
        page.InvokeAsync(() => page.Find("button.form-select").Click()).Wait();
        page.WaitForElement("label.dropdown-item", Wait);
        page.InvokeAsync(() => page.FindAll("label.dropdown-item").Single(l => l.TextContent == "Acme").QuerySelector("input")!.Change(true)).Wait();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("table tbody tr").Count), Wait);
        // Only Acme's two stories remain: 5+3 = 8.
        Assert.Equal("Total: 8", Footer(page, 6));
        Assert.DoesNotContain("Ledger", page.Find("table tbody").TextContent);
    }

    [Fact]
    public void Missing_hours_count_as_zero_in_the_totals()
    {
        var portal = Project("Acme", "Portal");
        Story(portal, "A", "2.5");
        Story(portal, "B", "null");
        Story(portal, "C", "4");

        // B's null estimate counts as 0, giving 2.5+0+4 = 6.5.
        Assert.Equal("Total: 6.5", Footer(RenderReport(3), 6));
    }

    [Fact]
    public void Dates_that_match_no_story_give_totals_of_zero()
    {
        var portal = Project("Acme", "Portal");
        Story(portal, "Login", "3", "3", completed: DateTime.Now);
        Story(portal, "Signup", "5", "4", completed: DateTime.Now);

        var page = RenderReport(2);
        Assert.Equal(("Total: 8", "Total: 7"), (Footer(page, 6), Footer(page, 7)));
        // Sets the first date input to tomorrow, a date no story's completion matches, so the
        // table empties and both totals fall to 0.
        page.InvokeAsync(() => page.Find("input[type=date]").Change(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"))).Wait();
        page.WaitForAssertion(() => Assert.Contains("No records available", page.Find("table tbody").TextContent), Wait);
        Assert.Equal(("Total: 0", "Total: 0"), (Footer(page, 6), Footer(page, 7)));
    }

    [Fact]
    public void Assigned_user_offers_all_assigned_and_all_unassigned_before_the_users()
    {
        var page = RenderReport(1);
        // The two All choices and All... must come before the user names, in this order.
        Assert.Equal(["All...", "All Assigned", "All Unassigned", DefaultUsers.SystemAdminUser.Name],
            page.FindAll("select").First(s => s.TextContent.Contains("All Assigned")).QuerySelectorAll("option").Select(o => o.TextContent));
    }

    [Fact]
    public void Daily_report_totals_each_users_stories_and_hides_users_without_any_when_switched_off()
    {
        var portal = Project("Acme", "Portal");
        Story(portal, "Login", "5", "4", DefaultUsers.SystemAdminUser.Id, DateTime.Now);
        Story(portal, "Logout", "1.5", "null", DefaultUsers.SystemAdminUser.Id, DateTime.Now);
        Story(portal, "Signup", "3", "3", DefaultUsers.SystemAdminUser.Id, DateTime.Now.AddDays(-1));
        // Dev One is an active company user with no stories, so their card shows no completed
        // stories.
        Save("User", """{ "firstName": "Dev", "lastName": "One", "isActive": true, "accountTypes": [ "Company User" ] }""");

        var page = Render<DailyCompletedStories>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".card").Count), Wait);
        // Strips all whitespace from the admin's card, so each label and its value read as one
        // string such as TOTALEST:6.5.
        var admin = string.Concat(page.FindAll(".card").Single(c => c.TextContent.Contains(DefaultUsers.SystemAdminUser.Name)).TextContent.Where(c => !char.IsWhiteSpace(c)));
        // Only today's stories count: estimates 5+1.5 = 6.5 and actual 4, the null counting as 0,
        // while yesterday's Signup is left out.
        Assert.Contains("TOTALEST:6.5", admin);
        Assert.Contains("TOTALADJ:4", admin);
        Assert.DoesNotContain("Signup", admin);
        Assert.Contains("No Completed Stories", page.FindAll(".card").Single(c => c.TextContent.Contains("Dev One")).TextContent);

        // Switching the checkbox off hides users who have no completed stories.
        page.Find("input[type=checkbox]").Change(false);
        page.WaitForAssertion(() => Assert.DoesNotContain("Dev One", page.Markup), Wait);
    }
}
