/*
 * Seeds stories, comments and checklist items in the test host's store, then checks that a search
 * narrows the story grid, the comment cards and the item lists to records holding the search text.
 * It also checks that clearing a client filter clears the projects picked under it. The page loads
 * its lists asynchronously, so each action waits for the previous load to show. SearchModelsTests
 * checks comment initials, and that the search filter with its grid paging, sorts and filters
 * survives a JSON round trip.
 */
using System.Text.Json;
using Bunit;
using QuareVex.Client.Pages.Search;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Storyboard;
using Telerik.DataSource;
using Xunit;

namespace QuareVex.Tests;

// The search page lists the stories, comments and checklist items that hold the search text.
public class SearchPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    [Fact]
    public async Task A_search_lists_the_stories_comments_and_checklist_items_that_hold_its_text()
    {
        var client = Save("Client", """{ "name": "Acme", "isActive": true }""");
        var project = Save("Project", $$"""{ "name": "Portal", "clientId": "{{client}}", "isActive": true }""");
        string Story(string name, string description, string toDo = "") => Save("ProjectStory",
            $$"""{ "name": "{{name}}", "description": "{{description}}", "projectId": "{{project}}", "toDos": [ { "name": "{{toDo}}" } ] }""");
        // Invoice export matches by name, Login page by description, and Signup only through its
        // to-do and one comment.
        Story("Invoice export", "");
        Story("Login page", "links to the invoice list");
        var signup = Story("Signup", "", "Check invoice rounding");
        Save("ProjectStoryComment", $$"""{ "storyId": "{{signup}}", "comment": "invoice totals are wrong" }""");
        Save("ProjectStoryComment", $$"""{ "storyId": "{{signup}}", "comment": "looks fine" }""");

        var page = Render<SearchPage>();
        // Both grids and the cards have had their first read before the search text is typed.
        page.WaitForAssertion(() => Assert.True(page.Find("table").TextContent.Contains("Signup") && page.Markup.Contains("No Tickets matching") && page.Markup.Contains("looks fine")), Wait);
        // The placeholder prefix picks out the search box.
        await page.InvokeAsync(() => page.Find("input[placeholder^='Number, Name']").Change("invoice"));

        // Signup holds the text only in its to-do and a comment, so it leaves the story table
        // while those records still appear elsewhere on the page.
        page.WaitForAssertion(() => Assert.DoesNotContain("Signup", page.Find("table").TextContent), Wait);
        Assert.Contains("Invoice export", page.Find("table").TextContent);
        Assert.Contains("Login page", page.Find("table").TextContent);
        // Each story row carries its client's name.
        Assert.Contains("Acme", page.Find("table").TextContent);
        // The comment without the search text is dropped from the cards.
        page.WaitForAssertion(() => Assert.DoesNotContain("looks fine", page.Markup), Wait);
        Assert.Contains("invoice totals are wrong", page.Markup);
        Assert.Contains("Check invoice rounding", page.Markup);
    }

    [Fact]
    public async Task Clearing_the_clients_drops_the_projects_chosen_under_them()
    {
        var acme = Save("Client", """{ "name": "Acme", "isActive": true }""");
        var zeta = Save("Client", """{ "name": "Zeta", "isActive": true }""");
        var portal = Save("Project", $$"""{ "name": "Portal", "clientId": "{{acme}}", "isActive": true }""");
        var site = Save("Project", $$"""{ "name": "Site", "clientId": "{{zeta}}", "isActive": true }""");
        Save("ProjectStory", $$"""{ "name": "Invoice export", "projectId": "{{portal}}" }""");
        Save("ProjectStory", $$"""{ "name": "Checkout flow", "projectId": "{{site}}" }""");

        var page = Render<SearchPage>();
        page.WaitForAssertion(() => Assert.Contains("Checkout flow", page.Find("table").TextContent), Wait);
        // Waits for dropdown selector to be enabled, opens it, ticks the entry whose label
        // contains name, then closes it. In this test, the second call on Acme is what clears the
        // client filter.
        async Task Tick(int selector, string name)
        {
            // A dropdown can be disabled while it loads, so each step waits for its button to be
            // enabled before clicking.
            page.WaitForAssertion(() => Assert.False(page.FindAll("div.dropdown > button")[selector].HasAttribute("disabled")), Wait);
            await page.InvokeAsync(() => page.FindAll("div.dropdown > button")[selector].Click());
            await page.InvokeAsync(() => page.FindAll("div.dropdown label").Single(l => l.TextContent.Contains(name)).QuerySelector("input")!.Change(true));
            await page.InvokeAsync(() => page.FindAll("div.dropdown > button")[selector].Click());
        }
        await Tick(0, "Acme");
        await Tick(1, "Portal");
        // With Acme and Portal chosen, Site's story drops out of the grid.
        page.WaitForAssertion(() => Assert.DoesNotContain("Checkout flow", page.Find("table").TextContent), Wait);

        await Tick(0, "Acme");

        // Clearing the clients also drops the Portal choice, so both stories show again.
        page.WaitForAssertion(() => Assert.Contains("Checkout flow", page.Find("table").TextContent), Wait);
        Assert.Contains("Invoice export", page.Find("table").TextContent);
    }
}

/// <summary>
/// Checks the search models directly, without rendering.
/// </summary>
public class SearchModelsTests
{
    [Theory]
    [InlineData("Sample Admin", "SA")]
    [InlineData(" Ada  Byron ", "AB")]
    [InlineData(null, null)]
    public void A_story_comment_shows_the_initials_of_its_author(string? author, string? initials) =>
        Assert.Equal(initials, new ProjectStoryCommentViewModel { CreatedBy = author }.CreatedByInitials);

    [Fact]
    public void A_search_filter_keeps_its_grid_request_through_json()
    {
        var filter = new StoryboardGlobalSearchFilterModel
        {
            SearchText = "invoice",
            ClientIds = ["c1"],
            DataSourceRequest = new DataSourceRequest
            {
                Page = 2, PageSize = 100,
                Sorts = [new SortDescriptor { Member = "Name", SortDirection = ListSortDirection.Descending }],
                Filters = [new FilterDescriptor { Member = "ClientName", Operator = FilterOperator.Contains, Value = "Acme" }]
            }
        };

        // Round-trips through JsonSerializerOptions.Web, which writes camelCase names and reads
        // them without regard to case.
        var read = JsonSerializer.Deserialize<StoryboardGlobalSearchFilterModel>(JsonSerializer.Serialize(filter, JsonSerializerOptions.Web), JsonSerializerOptions.Web)!;

        Assert.Equal(("invoice", "c1", 2, 100), (read.SearchText, read.ClientIds.Single(), read.DataSourceRequest.Page, read.DataSourceRequest.PageSize));
        Assert.Equal(("Name", ListSortDirection.Descending), (read.DataSourceRequest.Sorts[0].Member, read.DataSourceRequest.Sorts[0].SortDirection));
        // The filter must come back as a FilterDescriptor for its Member, Operator and Value to be
        // read.
        var descriptor = Assert.IsType<FilterDescriptor>(Assert.Single(read.DataSourceRequest.Filters));
        // Value is compared through ToString, so its deserialised type does not matter as long as
        // it prints Acme.
        Assert.Equal(("ClientName", FilterOperator.Contains, "Acme"), (descriptor.Member, descriptor.Operator, descriptor.Value?.ToString()));
    }
}
