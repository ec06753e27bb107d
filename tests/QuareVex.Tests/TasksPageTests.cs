/*
 * Exercises the tasks page and the billable and task edit models. Tasks are created through the
 * client EmployeeTaskService, so they pass through the real API. The saved grid filter is set to
 * the statuses under test, and the rendered rows are read by the text of their first cell. The
 * second test edits a task in its offcanvas editor and reads the result straight from the Store.
 * The model tests collect DataAnnotations messages in attribute order.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Server;
using QuareVex.Shared.Constants.EmployeeTasks;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.EmployeeTasks;
using TasksIndex = QuareVex.Client.Pages.Tasks.Index;
using Xunit;

namespace QuareVex.Tests;

// The tasks page lists the tasks made through the task service, with client and status names; a past due date shows red until the task is completed.
public class TasksPageTests : ClientPageContext
{
    [Fact]
    public async Task Tasks_are_listed_with_client_and_status_and_late_ones_in_red()
    {
        // The client is saved straight into the server Store; Store.Id gives the id each task
        // refers to, so the rows can show the client's name.
        var client = Host.Services.GetRequiredService<Store>().Save("Client", new JsonObject { ["name"] = "Acme" }, null, null);
        var tasks = Services.GetRequiredService<EmployeeTaskService>();
        // Add also asserts that the API answered with success, so a rejected task fails here
        // instead of showing up later as a missing row.
        async Task Add(string name, string due, string status) => Assert.True((await tasks.CreateEmployeeTask(new EmployeeTaskEditModel
        {
            Name = name, ClientId = Store.Id(client), TaskStatusId = status, DueDateUtc = DateTime.Parse(due)
        })).IsSuccessStatusCode);
        await Add("Write release notes", "2025-01-10", EmployeeTaskStatusIds.Todo);
        await Add("Renew certificate", "2030-12-31", EmployeeTaskStatusIds.Todo);
        await Add("Close books", "2025-01-10", EmployeeTaskStatusIds.Completed);
        // The page lists by this saved filter, so both statuses go into it to have all three tasks
        // shown.
        await tasks.SaveEmployeeTasksFilter(new EmployeeTaskGridFilterModel { StatusIds = [EmployeeTaskStatusIds.Todo, EmployeeTaskStatusIds.Completed] });

        var page = Render<TasksIndex>();

        // Counts only rows that mention Acme, so the wait ends once all three tasks have loaded
        // with their client name.
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("table tbody tr").Count(r => r.TextContent.Contains("Acme"))), TimeSpan.FromSeconds(10));
        // Rows are keyed by their first cell's trimmed text, the task name; ToDictionary throws on
        // a duplicate name.
        var rows = page.FindAll("table tbody tr").ToDictionary(r => r.QuerySelector("td")!.TextContent.Trim(), r => r);
        Assert.Contains("Todo", rows["Write release notes"].TextContent);
        Assert.Contains("Completed", rows["Close books"].TextContent);
        // Only the overdue open task is red: the other open one is not yet due, and the completed
        // one shares the overdue date but is done.
        Assert.Equal([true, false, false], new[] { "Write release notes", "Renew certificate", "Close books" }.Select(n => rows[n].QuerySelector("div.text-danger") != null));
    }

    [Fact]
    public async Task Moving_a_task_to_another_client_drops_the_project_of_the_first()
    {
        var acme = Store.Id(Store.Save("Client", new JsonObject { ["name"] = "Acme" }, null, null));
        var zeta = Store.Id(Store.Save("Client", new JsonObject { ["name"] = "Zeta" }, null, null));
        var portal = Store.Id(Store.Save("Project", new JsonObject { ["name"] = "Portal", ["clientId"] = acme }, null, null));
        Store.Save("Project", new JsonObject { ["name"] = "Site", ["clientId"] = zeta }, null, null);
        var tasks = Services.GetRequiredService<EmployeeTaskService>();
        // The task starts under Acme with Acme's Portal project. Moving it to Zeta leaves a
        // project of the wrong client unless the editor clears it.
        Assert.True((await tasks.CreateEmployeeTask(new EmployeeTaskEditModel { Name = "Write release notes", ClientId = acme, ProjectId = portal, TaskStatusId = EmployeeTaskStatusIds.Todo })).IsSuccessStatusCode);
        await tasks.SaveEmployeeTasksFilter(new EmployeeTaskGridFilterModel { StatusIds = [EmployeeTaskStatusIds.Todo] });

        var page = Render<TasksIndex>();
        // Waits for the task's hover-link; the click on it opens the offcanvas editor checked
        // next.
        page.WaitForAssertion(() => page.Find("table tbody div.hover-link"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find("table tbody div.hover-link").Click());
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".offcanvas select option"), o => o.TextContent == "Portal"), TimeSpan.FromSeconds(10));
        var zetaOption = page.FindAll(".offcanvas select option").Single(o => o.TextContent == "Zeta");
        // Change is sent to the select that owns the Zeta option, with that option's value, as
        // choosing it in a browser would.
        await page.InvokeAsync(() => ((AngleSharp.Dom.IElement)zetaOption.ParentElement!).Change(zetaOption.GetAttribute("value")));
        // Site appearing shows the project list was reloaded for Zeta before the save.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".offcanvas select option"), o => o.TextContent == "Site"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll(".offcanvas button").Single(b => b.TextContent.Trim() == "Save").Click());

        page.WaitForAssertion(() => Assert.Equal(zeta, Store["EmployeeTask"].Single()["clientId"]?.ToString()), TimeSpan.FromSeconds(10));
        // Null here covers both an absent and a null projectId, since ?.ToString() maps each to
        // null.
        Assert.Null(Store["EmployeeTask"].Single()["projectId"]?.ToString());
    }
}

public class TaskModelsTests
{
    /// <summary>
    /// Validates all properties and returns the messages in the order the validator reports them.
    /// </summary>
    private static List<string?> Errors(object model)
    {
        var errors = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), errors, true);
        return errors.Select(e => e.ErrorMessage).ToList();
    }

    [Fact]
    public void Billable_NeedsMemoClientSprintAmountsAndQuickbooksTermAndItem_AndTotalsRateTimesHours()
    {
        // Order follows the validator's property order, so the two bare "Required" messages sit
        // between the sprint and item messages.
        Assert.Equal(["Please enter a memo. NOTE: This will be displayed on the customer invoice.", "Select a client", "Select a sprint", "Required", "Required", "Item is required", "Term is required"],
            Errors(new BillableEditModel()));
        // Total is Rate × Quantity, so 150 × 2 = 300, and it stays null while Quantity is unset.
        Assert.Equal(300, new BillableEditModel { Rate = 150, Quantity = 2 }.Total);
        Assert.Null(new BillableEditModel { Rate = 150 }.Total);
    }

    [Fact]
    public void EmployeeTask_NeedsNameAndStatus() =>
        Assert.Equal(["Name is required", "Status is required"], Errors(new EmployeeTaskEditModel()));
}
