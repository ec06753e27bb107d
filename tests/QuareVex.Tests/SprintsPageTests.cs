/*
 * Renders the sprints administration page, and tests the sprint view and edit models. The page
 * test creates a sprint through the offcanvas editor, with inputs at index 0 for the name, 1 for
 * the start and 2 for the end. It then checks that "New Sprint" proposes a name and dates from the
 * latest sprint. The model tests check IsCurrent, validation messages, the cost totals and
 * ToEntity.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using Bunit;
using Havit.Blazor.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Server;
using QuareVex.Shared.Models.Sprints;
using SprintsIndex = QuareVex.Client.Pages.Administration.Sprints.Index;
using Xunit;

namespace QuareVex.Tests;

// The sprints page creates the first sprint through its editor; "New Sprint" then proposes the next one from it.
public class SprintsPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Date inputs take their values in yyyy-MM-dd form.
    /// </summary>
    private static string Day(DateTime date) => date.ToString("yyyy-MM-dd");

    /// <summary>
    /// Waits until the first input of the shown offcanvas holds the expected proposed name. Returns
    /// that offcanvas's inputs.
    /// </summary>
    private static IReadOnlyList<AngleSharp.Dom.IElement> OpenNewSprint(IRenderedComponent<SprintsIndex> page, string expectedName)
    {
        page.FindAll("button").First(b => b.TextContent.Contains("New Sprint")).Click();
        page.WaitForAssertion(() => Assert.Equal(expectedName, page.Find(".offcanvas.show input").GetAttribute("value")), Wait);
        return page.FindAll(".offcanvas.show input");
    }

    [Fact]
    public void Creating_the_first_sprint_proposes_the_next_one_from_its_end()
    {
        var messages = new List<string>();
        // Collects every messenger message so the success text can be compared exactly.
        Services.GetRequiredService<IHxMessengerService>().OnMessage += message => messages.Add(message.Text!);
        var page = Render<SprintsIndex>();
        page.WaitForAssertion(() => Assert.Contains("No records available", page.Markup), Wait);
        var start = DateTime.Today.AddDays(-3);
        var end = DateTime.Today.AddDays(11);

        // With no sprints yet, the proposed name is the current year followed by "-1".
        OpenNewSprint(page, $"{DateTime.Now.Year}-1")[1].Change(Day(start));
        page.FindAll(".offcanvas.show input")[2].Change(Day(end));
        page.FindAll(".offcanvas.show button").Last(b => b.TextContent.Trim() == "Save").Click();
        page.WaitForAssertion(() => Assert.Contains($"{DateTime.Now.Year}-1", page.Find("table tbody").TextContent), Wait);
        page.WaitForAssertion(() => Assert.Equal(["Sprint created successfully."], messages), Wait);

        var next = OpenNewSprint(page, $"{end.Year}-2");
        // The next sprint starts on the previous end and runs 14 days. Its start input is
        // disabled.
        Assert.Equal((Day(end), Day(end.AddDays(14))), (next[1].GetAttribute("value"), next[2].GetAttribute("value")));
        Assert.True(next[1].HasAttribute("disabled"));
    }

    [Fact]
    public void The_next_name_takes_the_year_of_its_start_and_counts_on()
    {
        // The latest sprint ends on 2025-01-14. The next one starts that day, so its name takes
        // the year 2025 and counts on from 7 to 8.
        var latest = """{ "name": "2024-7", "start": "2024-12-31T00:00:00", "end": "2025-01-14T00:00:00", "isActive": true, "isClosed": false }""";
        Host.Services.GetRequiredService<Store>().Save("Sprint", JsonNode.Parse(latest)!.AsObject(), null, null);
        var page = Render<SprintsIndex>();
        page.WaitForAssertion(() => Assert.Contains("2024-7", page.Find("table tbody").TextContent), Wait);

        OpenNewSprint(page, "2025-8");
    }
}

public class SprintModelsTests
{
    [Theory]
    [InlineData(-1, 1, true)]
    [InlineData(1, 15, false)]
    [InlineData(-15, -1, false)]
    [InlineData(null, 1, false)]
    [InlineData(-1, null, false)]
    public void IsCurrent_OnlyBetweenBothDates(int? startDays, int? endDays, bool expected)
    {
        // A null offset stays null, so either date can be left unset.
        DateTime? At(int? days) => days == null ? null : DateTime.UtcNow.AddDays(days.Value);
        Assert.Equal(expected, new SprintGridViewModel { Start = At(startDays), End = At(endDays) }.IsCurrent);
    }

    [Fact]
    public void SprintFinancial_NeedsSprintStatusAndHourlyCost_AndTotalsPayrollAndOverhead()
    {
        var model = new SprintFinancialEditModel { Payroll = 8000, Overhead = 2000 };
        var errors = new List<ValidationResult>();

        Assert.False(Validator.TryValidateObject(model, new ValidationContext(model), errors, true));
        // The messages come in this order, and the third is the bare "Required".
        Assert.Equal(["Sprint is required", "Status is required", "Required"], errors.Select(e => e.ErrorMessage));
        // The total is Payroll plus Overhead, so 8000 + 2000 = 10000, whether or not the model is
        // valid.
        Assert.Equal(10000, model.TotalCost);
        Assert.Equal(10000, new SprintFinancialViewModel { Payroll = 8000, Overhead = 2000 }.TotalCost);
    }

    [Fact]
    public void SprintEditModel_ToEntity_CopiesTheFormFields()
    {
        var start = new DateTime(2025, 1, 1);
        var sprint = new SprintEditModel { Id = "s1", Name = "2025-1", IsActive = false, Start = start, End = start.AddDays(14), IsClosed = true }.ToEntity();

        Assert.Equal(("s1", "2025-1", false, start, start.AddDays(14), true), (sprint.Id, sprint.Name, sprint.IsActive, sprint.Start, sprint.End, sprint.IsClosed));
    }
}
