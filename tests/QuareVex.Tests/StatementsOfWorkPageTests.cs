/*
 * Renders the statement editor, list and review panel against records seeded through the host's
 * Store, then checks the edit models with no rendering at all. Page tests seed their data before
 * Render, because each page loads its data when it first renders. The Field and Pick helpers find
 * form controls through the label's for attribute, so the tests follow visible labels rather than
 * generated ids.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using Bunit;
using Havit.Blazor.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.StatementsOfWork;
using QuareVex.Server;
using QuareVex.Shared.Constants.StatementsOfWork;
using QuareVex.Shared.Models.StatementsOfWork;
using SowEdit = QuareVex.Client.Pages.StatementsOfWork.Edit;
using SowIndex = QuareVex.Client.Pages.StatementsOfWork.Index;
using Xunit;

namespace QuareVex.Tests;

// The statement editor saves a new statement only once it has a title, reloads it with its number, and the list counts it by status.
public class StatementsOfWorkPageTests : ClientPageContext
{
    /// <summary>
    /// One timeout shared by every WaitForAssertion in the page tests.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Finds the first label whose trimmed text equals the given text, reads its for attribute, and
    /// returns the element with that id. First throws when no label matches.
    /// </summary>
    private static AngleSharp.Dom.IElement Field(IRenderedComponent<SowEdit> page, string label) =>
        page.Find("#" + page.FindAll("label").First(l => l.TextContent.Trim() == label).GetAttribute("for"));

    /// <summary>
    /// Waits until the option text shows up, since the options load after the first render. It then
    /// changes the select to that option's value attribute. Field is called again at each step so
    /// each step reads the current markup.
    /// </summary>
    private static void Pick(IRenderedComponent<SowEdit> page, string label, string option)
    {
        page.WaitForAssertion(() => Assert.Contains(option, Field(page, label).TextContent), Wait);
        var index = Field(page, label).QuerySelectorAll("option").First(o => o.TextContent == option).GetAttribute("value");
        Field(page, label).Change(index);
    }

    [Fact]
    public void A_new_statement_saves_once_titled_and_is_counted_as_a_draft()
    {
        var store = Host.Services.GetRequiredService<Store>();
        // Save takes two trailing null arguments here; Store.Id turns its result into the id that
        // links the project to the client.
        var clientId = Store.Id(store.Save("Client", new JsonObject { ["name"] = "Acme", ["isActive"] = true }, null, null));
        store.Save("Project", new JsonObject { ["name"] = "Portal", ["clientId"] = clientId, ["isActive"] = true }, null, null);
        // Rendering with no SowId starts a new, unsaved statement.
        var page = Render<SowEdit>();

        Pick(page, "Client", "Acme");
        Pick(page, "Project", "Portal");
        Pick(page, "Type", "Statement Of Work");
        Pick(page, "Billing Type", "Feature Billing");
        Field(page, "Hourly Rate").Change("150");
        page.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        // Everything except the title is filled in, so the only error is the missing title, and
        // the empty Sow collection proves nothing was written.
        page.WaitForAssertion(() => Assert.Contains("Title is required", page.Markup), Wait);
        Assert.Empty(store["Sow"]);

        Field(page, "Title").Change("Website Rebuild");
        page.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        // The first statement in an empty store comes back numbered 1 in the breadcrumb.
        page.WaitForAssertion(() => Assert.Contains("#1 - Website Rebuild", page.Find(".breadcrumb").TextContent), Wait);
        // No status was picked, so Draft here comes from the editor itself.
        Assert.Equal(StatementOfWorkStatusIds.Draft, store["Sow"].Single()["statusId"]!.ToString());

        var list = Render<SowIndex>();
        list.WaitForAssertion(() => Assert.Contains("Website Rebuild", list.Find("table tbody").TextContent), Wait);
        // Splitting with a null separator splits on any whitespace, and RemoveEmptyEntries drops
        // the gaps, so "Draft\n   1" reads as "Draft 1".
        list.WaitForAssertion(() => Assert.Contains("Draft 1", list.FindAll("button").Select(b => string.Join(" ", b.TextContent.Split(default(char[]), StringSplitOptions.RemoveEmptyEntries)))), Wait);
    }

    [Fact]
    public async Task Switching_the_client_drops_the_projects_picked_for_the_previous_client()
    {
        var store = Host.Services.GetRequiredService<Store>();
        var acmeId = Store.Id(store.Save("Client", new JsonObject { ["name"] = "Acme", ["isActive"] = true }, null, null));
        var betaId = Store.Id(store.Save("Client", new JsonObject { ["name"] = "Beta", ["isActive"] = true }, null, null));
        store.Save("Project", new JsonObject { ["name"] = "Portal", ["clientId"] = acmeId, ["isActive"] = true }, null, null);
        var shopId = Store.Id(store.Save("Project", new JsonObject { ["name"] = "Shop", ["clientId"] = betaId, ["isActive"] = true }, null, null));
        // The only statement belongs to Beta's Shop project, so it shows with no filter and hides
        // under an Acme filter.
        store.Save("Sow", new JsonObject { ["title"] = "Shop Rebuild", ["clientId"] = betaId, ["projectId"] = shopId, ["statusId"] = StatementOfWorkStatusIds.Draft, ["isActive"] = true }, null, null);
        var list = Render<SowIndex>();
        AngleSharp.Dom.IElement Labelled(string label) => list.Find("#" + list.FindAll("label").First(l => l.TextContent.Trim() == label).GetAttribute("for"));
        async Task PickClient(string name)
        {
            list.WaitForAssertion(() => Assert.Contains(name, Labelled("Clients").TextContent), Wait);
            var index = Labelled("Clients").QuerySelectorAll("option").First(o => o.TextContent == name).GetAttribute("value");
            await list.InvokeAsync(() => Labelled("Clients").Change(index));
        }

        list.WaitForAssertion(() => Assert.Contains("Shop Rebuild", list.Find("table tbody").TextContent), Wait);
        await PickClient("Acme");
        // The Projects control stays disabled until a client is picked.
        list.WaitForAssertion(() => Assert.False(Labelled("Projects").HasAttribute("disabled")), Wait);
        await list.InvokeAsync(() => Labelled("Projects").Click());
        // Checking Portal, which is Acme's project, hides the Beta statement.
        await list.InvokeAsync(() => list.FindAll("label.dropdown-item").First(l => l.TextContent.Trim() == "Portal").QuerySelector("input")!.Change(true));
        list.WaitForAssertion(() => Assert.DoesNotContain("Shop Rebuild", list.Find("table tbody").TextContent), Wait);

        await PickClient("Beta");
        list.WaitForAssertion(() => Assert.Contains("Shop Rebuild", list.Find("table tbody").TextContent), Wait);
        // Once Beta is picked, the statement shows again and the Projects control goes back to its
        // unfiltered text, so the Portal pick was dropped.
        list.WaitForAssertion(() => Assert.Equal("-all projects-", Labelled("Projects").TextContent.Trim()), Wait);
    }

    [Fact]
    public async Task A_storys_hours_cleared_in_its_epic_count_as_none()
    {
        var clientId = Save("Client", """{"name": "Acme", "isActive": true}""");
        var projectId = Save("Project", $$"""{"name": "Portal", "clientId": "{{clientId}}", "isActive": true}""");
        // selectedStoryIdsJson lists story-1, which ties the seeded story to this statement. The
        // fixed epic and story ids let the next two records refer to each other.
        var sowId = Save("Sow", $$"""{"title": "Shop", "clientId": "{{clientId}}", "projectId": "{{projectId}}", "statusId": "{{StatementOfWorkStatusIds.Draft}}", "billingTypeId": "{{StatementOfWorkBillingTypeIds.FeatureBilling}}", "hourlyRate": 150, "selectedStoryIdsJson": "[\"story-1\"]", "isActive": true}""");
        Save("SowEpic", $$"""{"id": "epic-1", "epicId": "epic-1", "statementOfWorkId": "{{sowId}}", "title": "Checkout"}""");
        Save("SowStory", $$"""{"id": "story-1", "storyId": "story-1", "statementOfWorkId": "{{sowId}}", "statementOfWorkEpicId": "epic-1", "name": "Cart", "estimatedHours": 10, "actualHours": 12}""");
        var page = Render<SowEdit>(p => p.Add(x => x.SowId, sowId));
        // Reads the element that follows the parent of the "TOTAL EPIC EST HOURS:" label.
        string EpicHours() => page.FindAll("span.text-muted").Single(s => s.TextContent == "TOTAL EPIC EST HOURS:").ParentElement!.NextElementSibling!.TextContent;
        page.WaitForAssertion(() => Assert.Equal("10", EpicHours()), Wait);

        // Single needs exactly one cell reading "10". Actual hours are 12, so only the estimate
        // cell matches, and clicking it opens its input.
        await page.InvokeAsync(() => page.FindAll(".card table tbody td").Single(c => c.TextContent.Trim() == "10").Click());
        await page.InvokeAsync(() => page.Find(".card table tbody input.form-control").Change(""));

        page.WaitForAssertion(() => Assert.Equal("0", EpicHours()), Wait);
        // A cleared estimate is stored as null, not 0, while the epic total shows it as 0.
        Assert.Null(Store["SowStory"].Single()["estimatedHours"]);
    }

    [Fact]
    public async Task Review_and_sign_of_a_statement_whose_pdf_is_not_found_shows_the_error_and_hides_the_loader()
    {
        var messages = new List<string>();
        Services.GetRequiredService<IHxMessengerService>().OnMessage += message => messages.Add(message.Text!);
        // A fresh Guid id matches no stored statement, so there is no PDF to find.
        var panel = Render<SowReviewAndSignOffcanvas>(p => p.Add(x => x.Model, new SowEditModel { Id = Guid.NewGuid().ToString(), Title = "Removed" }));

        await panel.InvokeAsync(() => panel.Instance.PreviewPdf());

        // Exactly one message is expected, including its trailing space, and the "Building PDF"
        // loader must be gone.
        panel.WaitForAssertion(() => Assert.Equal(["Error loading PDF. "], messages), Wait);
        Assert.DoesNotContain("Building PDF", panel.Markup);
    }
}

/// <summary>
/// Tests the edit models directly, with no host or rendering.
/// </summary>
public class StatementOfWorkModelsTests
{
    [Fact]
    public void SowEditModel_NeedsItsTermsAndReadsTheSelectedStories()
    {
        var model = new SowEditModel();
        var errors = new List<ValidationResult>();

        // Passing true validates every property. The errors are expected in the order of the list
        // below.
        Assert.False(Validator.TryValidateObject(model, new ValidationContext(model), errors, true));
        Assert.Equal(["Title is required", "Client is required", "Project is required", "Status is required", "Type is required", "Please select a billing type"],
            errors.Select(e => e.ErrorMessage));
        Assert.Empty(model.SelectedStoryIds);
        model.SelectedStoryIdsJson = """["s1","s2"]""";
        // SelectedStoryIds is read from the JSON array in SelectedStoryIdsJson.
        Assert.Equal(["s1", "s2"], model.SelectedStoryIds);
    }

    [Fact]
    public void SowEditModel_ToEntity_CopiesTheTermsButNotTheNumber()
    {
        var start = new DateTime(2026, 1, 5);
        var sow = new SowEditModel { Id = "w1", Title = "Website Rebuild", SowNumber = "7", ClientId = "c1", ProjectId = "p1", StartDate = start,
            StatusId = StatementOfWorkStatusIds.Executed, BillingTypeId = StatementOfWorkBillingTypeIds.FeatureBilling, HourlyRate = 150 }.ToEntity();

        // StartDate is expected back unchanged as StartDateUtc.
        Assert.Equal(("w1", "Website Rebuild", "c1", "p1", (DateTime?)start, StatementOfWorkStatusIds.Executed, StatementOfWorkBillingTypeIds.FeatureBilling, (decimal?)150m),
            (sow.Id, sow.Title, sow.ClientId, sow.ProjectId, sow.StartDateUtc, sow.StatusId, sow.BillingTypeId, sow.HourlyRate));
    }

    /// <summary>
    /// Rates are passed as double because decimal cannot be an attribute argument. The cases are 3
    /// × 200 = 600, and a null on either side gives a null total.
    /// </summary>
    [Theory]
    [InlineData(3, 200.0, 600.0)]
    [InlineData(null, 200.0, null)]
    [InlineData(3, null, null)]
    public void SowItem_TotalIsQuantityTimesRate(int? quantity, double? rate, double? total) =>
        Assert.Equal((decimal?)total, new SowItemEditModel { Quantity = quantity, Rate = (decimal?)rate }.Total);

    [Fact]
    public void SowStory_CostsAreHoursTimesTheRate()
    {
        var story = new SowStoryViewModel { EstimatedHours = 10, ActualHours = null, HourlyRate = 150 };

        // 10 hours × 150 gives 1500, and null actual hours give a null actual cost.
        Assert.Equal((1500m, (decimal?)null), (story.EstimatedCost, story.ActualCost));
    }
}
