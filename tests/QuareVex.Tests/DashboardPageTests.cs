/*
 * Renders the company and customer dashboards over records stored with Save, whose returned ids
 * link stories to projects, users and sprints. Each check then reads a card's figure once the
 * asynchronous load settles, waiting up to Wait. The customer test swaps in SignedIn and signs the
 * shared HttpClient in as the same user before it renders. A last test pins how the filter enum
 * lists and parses.
 */
using System.Security.Claims;
using Agilx.Extensions;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuareVex.Client.Pages.Dashboard;
using QuareVex.Server;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Models.Dashboard;
using CustomerIndex = QuareVex.Client.Pages.Customer.Index;
using Xunit;

namespace QuareVex.Tests;

// The company dashboard counts the stored stories; the customer dashboard shows its client's figures.
public class DashboardPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Takes the first card body that mentions label and returns the trimmed text of its large
    /// .fs-1 figure; First throws when no card has that label.
    /// </summary>
    private static string Card(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string label) =>
        page.FindAll(".card-body").First(c => c.TextContent.Contains(label)).QuerySelector(".fs-1")!.TextContent.Trim();

    [Fact]
    public void Dashboard_counts_the_stored_stories_and_their_assignees_this_sprint()
    {
        // The sprint runs from seven days ago to seven days ahead, so it is the current sprint
        // whenever the test runs.
        var sprint = Save("Sprint", $$"""{ "name": "Sprint 1", "start": "{{DateTime.UtcNow.AddDays(-7):O}}", "end": "{{DateTime.UtcNow.AddDays(7):O}}" }""");
        var dev = Save("User", """{ "firstName": "Dev", "lastName": "One", "accountTypes": ["Company User"] }""");
        var project = Save("Project", """{ "name": "Portal" }""");
        Save("ProjectStory", $$"""{ "name": "Login", "projectId": "{{project}}", "assignedToId": "{{dev}}", "sprintId": "{{sprint}}", "estimatedHours": 5 }""");
        Save("ProjectStory", $$"""{ "name": "Signup", "projectId": "{{project}}", "assignedToId": "{{DefaultUsers.SystemAdminUser.Id}}", "estimatedHours": 3 }""");
        Save("ProjectStory", $$"""{ "name": "Reports", "projectId": "{{project}}", "estimatedHours": 2 }""");

        var page = Render<DashboardPage>();

        // No ticket was saved, so Open Tickets is 0. Only Reports has no assignee, giving 1.
        // Signup and Reports have no sprint, giving 2 unplanned. None of the three stories is
        // complete, giving 3.
        page.WaitForAssertion(() => Assert.Equal(("0", "1", "2", "3"), (Card(page, "Open Tickets"), Card(page, "Unassigned Stories"), Card(page, "Unplanned Stories"), Card(page, "Incomplete Stories"))), Wait);
        page.WaitForAssertion(() => Assert.Contains("Dev One - 1", page.Markup), Wait);
        // Signup is assigned to the system admin but sits outside the sprint, so that user must
        // not appear in the per-assignee sprint chart.
        Assert.DoesNotContain("Sample Admin - 1", page.Markup);
    }

    [Fact]
    public void Dashboard_with_no_sprint_yet_counts_and_charts_nothing_for_this_sprint()
    {
        // The project is saved inline and its id used directly; with no sprint stored, the story
        // still counts as incomplete.
        Save("ProjectStory", $$"""{ "name": "Login", "projectId": "{{Save("Project", """{ "name": "Portal" }""")}}", "assignedToId": "{{DefaultUsers.SystemAdminUser.Id}}" }""");

        var page = Render<DashboardPage>();

        page.WaitForAssertion(() => Assert.Equal("1", Card(page, "Incomplete Stories")), Wait);
        page.WaitForAssertion(() => Assert.Contains("Stories To Complete By Project", page.Markup), Wait);
        Assert.DoesNotContain("Sample Admin - 1", page.Markup);
    }

    [Fact]
    public void Customer_dashboard_shows_its_client_and_active_tests()
    {
        var acme = Save("Client", """{ "name": "Acme" }""");
        var portal = Save("Project", $$"""{ "name": "Portal", "clientId": "{{acme}}" }""");
        var shop = Save("Project", $$"""{ "name": "Shop", "clientId": "{{Save("Client", """{ "name": "Globex" }""")}}" }""");
        Save("TestSuite", $$"""{ "name": "Smoke", "projectId": "{{portal}}", "isVisibleToClient": true, "isClosed": false }""");
        Save("TestSuite", $$"""{ "name": "Regression", "projectId": "{{portal}}", "isVisibleToClient": true, "isClosed": true }""");
        Save("TestSuite", $$"""{ "name": "Internal", "projectId": "{{portal}}", "isVisibleToClient": false, "isClosed": false }""");
        Save("TestSuite", $$"""{ "name": "Beta", "projectId": "{{shop}}", "isVisibleToClient": true, "isClosed": false }""");
        var carol = Save("User", $$"""{ "firstName": "Carol", "lastName": "Buyer", "email": "carol@acme.test", "clientId": "{{acme}}", "accountTypes": ["Customer User"] }""");
        // RemoveAll runs first so the injected provider replaces the registered one rather than
        // sitting beside it.
        Services.RemoveAll<AuthenticationStateProvider>();
        Services.AddSingleton<AuthenticationStateProvider>(new SignedIn(Account.Principal(Store, Store.Find("User", carol)!)));
        // Signs the shared HttpClient in as the same customer user; Wait blocks because the test
        // method is synchronous.
        Services.GetRequiredService<HttpClient>().PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userId"] = carol })).Wait();

        var page = Render<CustomerIndex>();

        page.WaitForAssertion(() => Assert.Equal("Acme", page.Find(".page-header").TextContent.Trim()), Wait);
        // Of the four suites, only Smoke is on a project of this user's client, visible to clients
        // and still open.
        page.WaitForAssertion(() => Assert.Equal("1", Card(page, "Active Tests")), Wait);
    }

    [Fact]
    public void Filter_options_list_in_member_order_by_display_name_and_two_is_this_sprint()
    {
        var options = Enum<DashboardFilterOptions>.ToFriendlyListUsingDisplay;

        Assert.Equal([(0, "This Year"), (1, "Last Year"), (2, "This Sprint"), (3, "Last Sprint")], options);
        // Enum.Parse accepts a numeric string, so "2" maps back to ThisSprint.
        Assert.Equal(DashboardFilterOptions.ThisSprint, Enum.Parse<DashboardFilterOptions>("2"));
    }

    /// <summary>
    /// Returns the same principal on every call, so the page sees that user as signed in for the
    /// whole render.
    /// </summary>
    private sealed class SignedIn(ClaimsPrincipal user) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(user));
    }
}
