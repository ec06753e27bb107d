/*
 * Checks that each list page's search sends its grid back to page one. The test seeds 26 records
 * per collection, renders the page, moves to page two, and then types a search. Each case supplies
 * the page type, the collection it reads, the field its search matches, and the selector of its
 * search box.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Pages.Developer.Examples;
using QuareVex.Client.Pages.Projects;
using AccountTypesIndex = QuareVex.Client.Pages.Administration.AccountTypes.Index;
using EmployeesIndex = QuareVex.Client.Pages.Administration.Employees.Index;
using EnvironmentsIndex = QuareVex.Client.Pages.Administration.Environments.Index;
using ReleasesIndex = QuareVex.Client.Pages.ApplicationReleases.Index;
using Xunit;

namespace QuareVex.Tests;

// The list pages' searches start their grid again from page one.
public class GridPagingTests : ClientPageContext
{
    [Theory]
    [InlineData(typeof(AccountTypesIndex), "AccountType", "name", "input[placeholder='Search']")]
    [InlineData(typeof(EmployeesIndex), "Employee", "lastName", "input[placeholder='Search']")]
    [InlineData(typeof(EnvironmentsIndex), "Environment", "name", "input[placeholder='Search']")]
    [InlineData(typeof(CustomersGridPage), "EX_Customer", "firstName", "input")]
    [InlineData(typeof(ReleasesIndex), "ApplicationRelease", "name", "input[placeholder='Search']")]
    [InlineData(typeof(ProjectNotes), "ProjectNote", "title", "input[placeholder='Search']")]
    public async Task A_search_typed_on_page_two_shows_its_match_on_page_one(Type pageType, string collection, string field, string search)
    {
        // Only the releases page calls UseSilentHubHost before rendering.
        if (pageType == typeof(ReleasesIndex))
        {
            UseSilentHubHost();
        }
        for (var i = 1; i <= 26; i++)
        {
            // The $$ raw string keeps single braces as JSON and fills in double ones; for example,
            // field "name" and i = 7 give {"name": "Paging 7"}.
            Save(collection, $$"""{"{{field}}": "Paging {{i}}"}""");
        }
        // Project notes need a ProjectId, so a project is saved first and the id Save returns is
        // passed in. Every other page gets no parameters.
        var parameters = pageType == typeof(ProjectNotes) ? new Dictionary<string, object?> { ["ProjectId"] = Save("Project", """{"name": "Paged"}""") } : null;
        // DynamicComponent renders whichever page type the case supplies.
        var page = Render<DynamicComponent>(p => p.Add(x => x.Type, pageType).Add(x => x.Parameters, parameters));
        // The test waits for the page link "2", which shows that the 26 records did not fit on one
        // page.
        page.WaitForAssertion(() => Assert.Contains("2", page.FindAll(".pagination .page-link").Select(l => l.TextContent)), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".pagination .page-link").Single(l => l.TextContent == "2").ClickAsync(new MouseEventArgs()));
        page.WaitForAssertion(() => Assert.Equal("2", page.Find(".pagination .active").TextContent), TimeSpan.FromSeconds(10));

        // "Paging 7" is searched because no other seeded title contains it. "Paging 1" would match
        // eleven rows (1 and 10 to 19), so Single would fail.
        await page.InvokeAsync(() => page.Find(search).ChangeAsync(new ChangeEventArgs { Value = "Paging 7" }));
        page.WaitForAssertion(() => Assert.Contains("Paging 7", page.FindAll("table tbody tr").Single().TextContent), TimeSpan.FromSeconds(10));
        // Page one must be active again even though page two was chosen before the search.
        Assert.Equal("1", page.Find(".pagination .active").TextContent);
    }
}
