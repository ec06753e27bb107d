/*
 * Renders the storyboard page and a single story card with bUnit. The page test first creates a
 * story through the client ProjectService, so it takes the same API path the app uses. It then
 * finds the status column by its h5 heading and reads the column's text. The card tests pass a
 * story model straight in and read the due date's CSS class and the initials helper.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Components.Storyboard;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Projects;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Storyboard;
using StoryboardIndex = QuareVex.Client.Pages.Storyboard.Index;
using Xunit;

namespace QuareVex.Tests;

// A story made through ProjectService stands on the storyboard in its status column, counted in the column's footer.
public class StoryboardPageTests() : ClientPageContext(true)
{
    [Fact]
    public async Task A_saved_story_stands_in_its_status_column()
    {
        await Services.GetRequiredService<ProjectService>().CreateProjectEpicStory(new ProjectStoryEditModel
        {
            Name = "Login page", StatusId = ProjectStoryStatusIds.Planned, AssignedToId = DefaultUsers.SystemAdminUser.Id, EstimatedHours = 3
        });

        var page = Render<StoryboardIndex>();

        // The column's card is found by its heading each time, and the wait lasts until the story
        // has loaded into it.
        page.WaitForAssertion(() => Assert.Contains("Login page", page.FindAll(".card").First(c => c.QuerySelector("h5")?.TextContent == "Planned").TextContent), TimeSpan.FromSeconds(15));
        var planned = page.FindAll(".card").First(c => c.QuerySelector("h5")?.TextContent == "Planned").TextContent;
        Assert.Contains("3 hours", planned);
        // Both totals come from the one story: its 3 estimated hours, and 1 of 1 stories in the
        // column.
        Assert.Contains("1 / 1 stories", planned);
    }
}

// The card's rules: the assignee's initials and the due date's colour by how near it is.
public class StoryboardCardTests : ClientPageContext
{
    /// <summary>
    /// Days from now: an overdue date is danger, two days ahead is primary, and five days ahead
    /// keeps the plain body colour.
    /// </summary>
    [Theory]
    [InlineData(-1, "text-danger")]
    [InlineData(2, "text-primary")]
    [InlineData(5, "text-body")]
    public void The_due_date_is_coloured_by_how_near_it_is(int days, string css)
    {
        var card = Render<StoryboardStoryComponent>(p => p
            .Add(x => x.StoryModel, new ProjectStoryEditModel { EpicStoryId = "s1", Name = "Login page", DueDate = DateTime.Now.AddDays(days) })
            .Add(x => x.FilterModel, new StoryboardFilterModel()));

        Assert.Equal(css, card.FindAll("strong").Single(s => s.TextContent.StartsWith("Due:")).ClassName);
    }

    [Fact]
    public void GetUserInitials_extends_a_name_and_gives_none_for_no_name()
    {
        Assert.Equal("SA", "Sample Admin".GetUserInitials());
        // A null name yields an empty string rather than an exception.
        Assert.Equal("", ((string)null!).GetUserInitials());
    }
}
