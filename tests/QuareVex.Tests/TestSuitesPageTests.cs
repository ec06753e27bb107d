/*
 * Drives the test-suite page through bUnit against the in-memory Store and TestSuiteService. Each
 * fact seeds a project, plus a client, user and contact for the mail fact, and creates a suite
 * through the service. It then renders TestSuitePage for that suite's id and acts on the markup.
 * Every UI action runs inside InvokeAsync and is followed by WaitForAssertion, because the page
 * loads its data asynchronously. Outcomes are read both from the rendered page and from Store, so
 * a view that looks right but saved nothing still fails. A second class checks the edit models'
 * validation attributes and their ToEntity mapping without rendering anything.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.TestSuites;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Server;
using QuareVex.Shared.Models.TestSuites;
using Xunit;

namespace QuareVex.Tests;

// A suite's page quick-adds test cases (typed text, Enter) and counts the passes and fails the users gave, a failed case's row in red.
public class TestSuitesPageTests : ClientPageContext
{
    [Fact]
    public async Task Quick_added_cases_show_their_passes_and_fails()
    {
        // Save returns the stored node, and Store.Id reads its key so the suite can point at the
        // project.
        var project = Host.Services.GetRequiredService<Store>().Save("Project", new JsonObject { ["name"] = "Acme Portal" }, null, null);
        var suites = Services.GetRequiredService<TestSuiteService>();
        // Add's result carries the new suite id in Data. The section matters because the quick-add
        // input sits under a section heading, whose name the loop waits for before typing.
        var suiteId = (await suites.Add(new TestSuiteEditModel { Name = "Sprint 5 UAT", ProjectId = Store.Id(project) })).Data;
        await suites.AddSection(new TestCaseSectionEditModel { Name = "Login", TestSuiteId = suiteId });

        var page = Render<TestSuitePage>(p => p.Add(x => x.TestSuiteId, suiteId));
        // Each name is typed with Input and committed with an Enter KeyDown. The loop waits for
        // the name to show in the table body before the next pass, so the two adds stay in order
        // and the stored order can be asserted below.
        foreach (var name in new[] { "User can sign in", "Wrong password is refused" })
        {
            // The heading is checked again on every pass so the input is looked up only after the
            // page has re-rendered.
            page.WaitForAssertion(() => Assert.Contains("Login", page.Markup), TimeSpan.FromSeconds(10));
            const string input = "input[placeholder='type your test case']";
            await page.InvokeAsync(() => page.Find(input).Input(name));
            await page.InvokeAsync(() => page.Find(input).KeyDown(new KeyboardEventArgs { Key = "Enter", Code = "Enter" }));
            page.WaitForAssertion(() => Assert.Contains(name, page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));
        }
        // GetTestCases returns the suite's sections. Single fails the test if the quick-adds
        // created or used more than one section.
        var cases = (await suites.GetTestCases(suiteId))!.TestCaseSections.Single().TestCases;
        Assert.Equal(["User can sign in", "Wrong password is refused"], cases.Select(c => c.Name));
        // Case 0 gets one pass and case 1 one fail, so the expected counts below are 1/0 for the
        // first row and 0/1 for the second.
        await suites.UpdateTestCaseUserInputPassFail(new TestCaseUserInputEditModel { TestCaseId = cases[0].Id, IsPassed = true });
        await suites.UpdateTestCaseUserInputPassFail(new TestCaseUserInputEditModel { TestCaseId = cases[1].Id, IsPassed = false });

        // A fresh render makes the page load the counts recorded through the service, rather than
        // showing state left from the first render.
        page = Render<TestSuitePage>(p => p.Add(x => x.TestSuiteId, suiteId));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("table tbody tr").Count), TimeSpan.FromSeconds(10));
        // Each row's cells are trimmed, and the first cell is skipped. The next three are name,
        // passes and fails; for example, the first row yields the name, "1" and "0".
        var rows = page.FindAll("table tbody tr").Select(r => r.QuerySelectorAll("td").Select(td => td.TextContent.Trim()).Skip(1).Take(3).ToList()).ToList();
        Assert.Equal([["User can sign in", "1", "0"], ["Wrong password is refused", "0", "1"]], rows);
        // Only the row whose case has a fail carries the bg-danger class.
        Assert.Equal([false, true], page.FindAll("table tbody tr").Select(r => r.ClassList.Contains("bg-danger")));
    }

    [Fact]
    public async Task Save_and_continue_keeps_the_saved_case_in_its_editor()
    {
        var project = Store.Save("Project", new JsonObject { ["name"] = "Acme Portal" }, null, null);
        var suites = Services.GetRequiredService<TestSuiteService>();
        var suiteId = (await suites.Add(new TestSuiteEditModel { Name = "Sprint 5 UAT", ProjectId = Store.Id(project) })).Data;
        // AddSection's Data is the section id, so the case is attached through the service instead
        // of being typed on the page.
        var sectionId = (await suites.AddSection(new TestCaseSectionEditModel { Name = "Login", TestSuiteId = suiteId })).Data;
        await suites.AddTestCase(new TestCaseEditModel { Name = "User can sign in", TestCaseSectionId = sectionId });

        var page = Render<TestSuitePage>(p => p.Add(x => x.TestSuiteId, suiteId));
        page.WaitForAssertion(() => Assert.Contains("User can sign in", page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));
        // Clicking the case name's hover-link opens the editor offcanvas, and its textarea should
        // then hold the stored name.
        await page.InvokeAsync(() => page.Find("table tbody div.hover-link").Click());
        page.WaitForAssertion(() => Assert.Equal("User can sign in", page.Find(".offcanvas textarea").GetAttribute("value")), TimeSpan.FromSeconds(10));
        // Change raises the textarea's change event, and the form is submitted directly rather
        // than through a button click.
        await page.InvokeAsync(() => page.Find(".offcanvas textarea").Change("User can sign in with email"));
        await page.InvokeAsync(() => page.Find(".offcanvas form").Submit());

        // The save is over once the stored name changed and the buttons are enabled again.
        page.WaitForAssertion(() => Assert.True(Store["TestCase"].Single()["name"]!.ToString() == "User can sign in with email"
            && !page.FindAll(".offcanvas button").Single(b => b.TextContent.Contains("Save & continue")).HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        // The editor stays open, showing the new text and the edit title. Store still holds a
        // single case, so the save updated the existing case instead of inserting a second one.
        Assert.Equal("User can sign in with email", page.Find(".offcanvas textarea").GetAttribute("value"));
        Assert.Contains("Edit Test Case", page.Find(".offcanvas-header").TextContent);
        Assert.Single(Store["TestCase"]);
    }

    [Fact]
    public async Task Notifying_clients_mails_only_the_ticked_recipients_still_listed()
    {
        // The client id links the project, the user and the contact, so the notify dialog has both
        // recipient groups to list.
        var client = Store.Id(Store.Save("Client", new JsonObject { ["name"] = "Acme" }, null, null));
        var project = Store.Save("Project", new JsonObject { ["name"] = "Acme Portal", ["clientId"] = client }, null, null);
        // The user is marked active with access to all projects, and the test expects that user to
        // be listed as a recipient.
        Store.Save("User", new JsonObject { ["firstName"] = "Cara", ["lastName"] = "Client", ["email"] = "cara@acme.example", ["clientId"] = client, ["allProjectsAllowed"] = true, ["isActive"] = true }, null, null);
        Store.Save("ClientContact", new JsonObject { ["firstName"] = "Dan", ["lastName"] = "Contact", ["email"] = "dan@acme.example", ["clientId"] = client }, null, null);
        // The suite carries the client id as well as the project id.
        var suiteId = (await Services.GetRequiredService<TestSuiteService>().Add(new TestSuiteEditModel { Name = "Sprint 5 UAT", ClientId = client, ProjectId = Store.Id(project) })).Data;

        var page = Render<TestSuitePage>(p => p.Add(x => x.TestSuiteId, suiteId));
        page.WaitForAssertion(() => Assert.Contains("Sprint 5 UAT", page.Markup), TimeSpan.FromSeconds(10));
        // The send-fill icon opens the notify offcanvas.
        await page.InvokeAsync(() => page.Find("i[class*='send-fill']").Click());
        // Box returns the checkbox input of the form-check whose text contains the given label or
        // address. Single fails if the text matches no entry or several.
        AngleSharp.Dom.IElement Box(string text) => page.FindAll(".offcanvas .form-check").Single(c => c.TextContent.Contains(text)).QuerySelector("input")!;
        page.WaitForAssertion(() => Box("cara@acme.example"), TimeSpan.FromSeconds(10));
        // The user is ticked, and then the Client Users group is switched off, so that tick should
        // no longer count. The Client Contacts group is then switched on so its contact can be
        // ticked.
        await page.InvokeAsync(() => Box("cara@acme.example").Change(true));
        await page.InvokeAsync(() => Box("Client Users").Change(false));
        await page.InvokeAsync(() => Box("Client Contacts").Change(true));
        // The contact's box only appears once its group is on, so the test waits for it.
        page.WaitForAssertion(() => Box("dan@acme.example"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => Box("dan@acme.example").Change(true));
        await page.InvokeAsync(() => page.Find("form#email-edit-form").Submit());

        page.WaitForAssertion(() => Assert.NotEmpty(Store["TestSuiteEmail"]), TimeSpan.FromSeconds(10));
        // Only the contact's address may appear among the stored mails, which shows the ticked
        // user hidden by the group switch was dropped.
        Assert.Equal(["dan@acme.example"], Store["TestSuiteEmail"].Select(m => m["email"]!.ToString()));
    }

    [Fact]
    public async Task Adding_a_suite_marks_its_unspecified_dates_local()
    {
        // The start date has Unspecified kind and the end date is given as Utc, so both cases are
        // covered.
        var model = new TestSuiteEditModel { Name = "Sprint 6 UAT", ProjectId = "p", StartDateUtc = new DateTime(2026, 3, 1), EndDateUtc = new DateTime(2026, 3, 8, 0, 0, 0, DateTimeKind.Utc) };

        // The assertions below read the same model object that was passed to Add.
        Assert.True((await Services.GetRequiredService<TestSuiteService>().Add(model)).HttpResponseMessage.IsSuccessStatusCode);

        // The Unspecified start is relabelled Local with its clock value unchanged, while the Utc
        // end keeps its kind.
        Assert.Equal((DateTimeKind.Local, new DateTime(2026, 3, 1)), (model.StartDateUtc!.Value.Kind, model.StartDateUtc.Value));
        Assert.Equal(DateTimeKind.Utc, model.EndDateUtc!.Value.Kind);
    }
}

public class TestSuiteModelsTests
{
    /// <summary>
    /// The true flag validates every property, not only the required ones. Only the messages are
    /// returned, in the validator's order, and the facts compare that order exactly.
    /// </summary>
    private static List<string?> Errors(object model)
    {
        var errors = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), errors, true);
        return errors.Select(e => e.ErrorMessage).ToList();
    }

    [Fact]
    public void Suite_NeedsNameAndProject_SectionAndCaseNeedName()
    {
        Assert.Equal(["The Name field is required.", "The ProjectId field is required."], Errors(new TestSuiteEditModel()));
        Assert.Equal(["The Name field is required."], Errors(new TestCaseSectionEditModel()));
        Assert.Equal(["The Name field is required."], Errors(new TestCaseEditModel()));
    }

    [Fact]
    public void ToEntity_PutsUnorderedLast_AndDatesInUtc()
    {
        // An Order of 0 maps to int.MaxValue so unordered items sort after ordered ones; any other
        // value, for example 3, passes through unchanged.
        Assert.Equal([int.MaxValue, 3], new[] { 0, 3 }.Select(o => new TestCaseEditModel { Order = o }.ToEntity().Order));
        Assert.Equal([int.MaxValue, 2], new[] { 0, 2 }.Select(o => new TestCaseSectionEditModel { Order = o }.ToEntity().Order));
        var local = new DateTime(2026, 3, 1, 9, 0, 0, DateTimeKind.Local);
        // A Local start is converted to UTC on the entity, and a null end stays null.
        var suite = new TestSuiteEditModel { StartDateUtc = local, EndDateUtc = null }.ToEntity();
        Assert.Equal((DateTimeKind.Utc, local.ToUniversalTime()), (suite.StartDateUtc!.Value.Kind, suite.StartDateUtc.Value));
        Assert.Null(suite.EndDateUtc);
    }
}
