/*
 * Drives the employee administration pages and the employee models, checking results in the
 * rendered markup and in the host's Store. The two page-test classes inherit ClientPageContext, so
 * pages run with the client's services against the in-process host. Every UI step goes through
 * InvokeAsync on the renderer's dispatcher, and WaitForAssertion polls up to ten seconds where a
 * page updates after its HTTP calls return. Editor fields and filter menus are reached through
 * their visible label text, following the label's for attribute to the element.
 * EmployeeModelsTests needs no host and checks sums, annotation messages and entity mapping
 * directly.
 */
using System.ComponentModel.DataAnnotations;
using AngleSharp.Dom;
using Bunit;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Employees;
using QuareVex.Client.Pages.Administration.Employees;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.EmployeeResources;
using QuareVex.Shared.Models.Employees;
using QuareVex.Shared.Models.EmployeeSickDays;
using EmployeesIndex = QuareVex.Client.Pages.Administration.Employees.Index;
using Xunit;

namespace QuareVex.Tests;

// Employees are added through their editor, and the grid counts each one's sick days this year against the days allowed.
public class EmployeesPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Set by NewEmployee or by the test itself; Click and Change use it, so a page must be
    /// rendered before either is called.
    /// </summary>
    private IRenderedComponent<EmployeesIndex> _page;

    /// <summary>
    /// The element is looked up inside InvokeAsync at the moment of the click, not when the call is
    /// built, so it reflects the latest render.
    /// </summary>
    private Task Click(Func<IElement> find) => _page.InvokeAsync(() => find().ClickAsync(new MouseEventArgs()));

    /// <summary>
    /// Only labels in the open offcanvas (.offcanvas.show) are searched, and the first with that
    /// exact trimmed text wins. Its for attribute must name the input's id, or the "#" selector
    /// finds nothing.
    /// </summary>
    private Task Change(string label, object value) => _page.InvokeAsync(() =>
        _page.Find("#" + _page.FindAll(".offcanvas.show label").First(l => l.TextContent.Trim() == label).GetAttribute("for")).ChangeAsync(new ChangeEventArgs { Value = value }));

    // Opens the editor for a new employee and fills in what an employee requires.
    private async Task NewEmployee()
    {
        _page = Render<EmployeesIndex>();
        // The empty grid message confirms the grid has loaded with no employees before the editor
        // is opened.
        _page.WaitForAssertion(() => Assert.Contains("No records available", _page.Markup), Wait);
        // Single needs exactly one button whose untrimmed text is New Employee.
        await Click(() => _page.FindAll("button").Single(b => b.TextContent == "New Employee"));
        _page.WaitForAssertion(() => Assert.NotEmpty(_page.FindAll(".offcanvas.show label")), Wait);
        await Change("First Name", "Dana");
        await Change("Last Name", "Cruz");
        await Change("Email", "dana.cruz@quarevex.test");
        // Dates are sent as yyyy-MM-dd text, as a date input delivers them.
        await Change("D.O.B", "1990-04-02");
        await Change("Hire Date", "2021-06-01");
    }

    [Fact]
    public async Task An_added_sick_day_counts_against_the_days_a_year()
    {
        await NewEmployee();
        // Five days allowed, none taken, gives "0 / 5" in the grid once saved.
        await Change("Sick Days / Year", "5");
        await Click(() => _page.FindAll(".offcanvas.show button").Single(b => b.TextContent == "Save"));
        _page.WaitForAssertion(() => Assert.Contains("0 / 5", _page.Find("table tbody").TextContent), Wait);

        await Click(() => _page.Find("table tbody .bi-pencil-fill"));
        // The first input in the editor holding Dana shows the saved employee has loaded.
        _page.WaitForAssertion(() => Assert.Equal("Dana", _page.Find(".offcanvas.show input").GetAttribute("value")), Wait);
        await Click(() => _page.FindAll(".offcanvas.show .nav-link").Single(t => t.TextContent == "Sick Days"));
        // A date in the current year, so it counts against this year's allowance.
        await Change("Date", $"{DateTime.Now.Year}-01-05");
        // The sick-day form sits inside the employee form, so it is submitted through its own EditForm.
        await _page.InvokeAsync(() => _page.FindComponents<EditForm>().Last().Find("form").SubmitAsync());
        // The row shows the date in the current culture's short format ("d").
        _page.WaitForAssertion(() => Assert.Contains(new DateTime(DateTime.Now.Year, 1, 5).ToString("d"), _page.Find(".offcanvas.show table tbody").TextContent), Wait);
        await Click(() => _page.FindAll(".offcanvas.show button").Single(b => b.TextContent == "Close"));
        // Closing the editor refreshes the grid, which now shows one of five days used.
        _page.WaitForAssertion(() => Assert.Contains("1 / 5", _page.Find("table tbody").TextContent), Wait);
    }

    [Fact]
    public async Task Saving_after_save_and_continue_updates_the_employee_just_created()
    {
        await NewEmployee();
        // "Save & continue" submits the form by its id from the footer.
        await _page.InvokeAsync(() => _page.Find("form#editForm").SubmitAsync());
        // Save & continue stores the employee and leaves the editor open, which the next Change
        // relies on.
        Assert.Single(Store["Employee"]);

        await Change("Last Name", "Reyes");
        await Click(() => _page.FindAll(".offcanvas.show button").Single(b => b.TextContent == "Save"));

        // Single throws if Save created a second employee, so this proves the record from save and
        // continue was updated.
        Assert.Equal("Reyes", Store["Employee"].Single()["lastName"]!.ToString());
    }

    [Fact]
    public async Task Closing_the_delete_question_keeps_the_sick_day()
    {
        var employee = Save("Employee", """{"firstName": "Dana", "lastName": "Cruz"}""");
        // Seeded straight into the store, linked to the employee by its id and dated in the
        // current year.
        Save("EmployeeSickDay", $$"""{"companyEmployeeId": "{{employee}}", "dateOfSickDayUTc": "{{DateTime.Now.Year}}-01-05T00:00:00"}""");
        // The question is shown by the message box host, rendered apart from the page, so its
        // markup is read from box.
        var box = Render<HxMessageBoxHost>();
        _page = Render<EmployeesIndex>();
        _page.WaitForAssertion(() => Assert.Single(_page.FindAll("table tbody .bi-pencil-fill")), Wait);
        await Click(() => _page.Find("table tbody .bi-pencil-fill"));
        _page.WaitForAssertion(() => Assert.Equal("Dana", _page.Find(".offcanvas.show input").GetAttribute("value")), Wait);
        await Click(() => _page.FindAll(".offcanvas.show .nav-link").Single(t => t.TextContent == "Sick Days"));
        _page.WaitForAssertion(() => Assert.Single(_page.FindAll(".offcanvas.show table tbody .bi-trash")), Wait);

        // The delete handler waits for the answer, so its task ends only after what it does with it.
        var deleting = Click(() => _page.Find(".offcanvas.show table tbody .bi-trash"));
        box.WaitForAssertion(() => Assert.Contains("Delete Sick Day", box.Markup), Wait);
        // The close button dismisses the question without confirming.
        await box.InvokeAsync(() => box.Find(".btn-close").ClickAsync(new MouseEventArgs()));
        // Awaited only now, so the handler has finished acting on the dismissal before the store
        // is checked.
        await deleting;

        Assert.Single(Store["EmployeeSickDay"]);
    }

    [Theory]
    [InlineData(45, "bg-danger")]
    [InlineData(35, "bg-warning")]
    [InlineData(20, "bg-success")]
    public void Resource_bar_is_danger_below_zero_hours_left_warning_below_ten_else_success(float allocated, string colour)
    {
        // Worked with 40 hours available: 45 allocated leaves −5 (danger), 35 leaves 5 (warning,
        // below ten), 20 leaves 20 (success).
        var model = new EmployeeSprintResourceViewModel { ResourceId = "r1", SprintName = "2025-1", ResourceHoursAvailable = 40 };
        model.ResourceAllocations.Add(new EmployeeSprintResourceAllocationViewModel { AllocationId = "a1", ProjectName = "Portal", ResourceHoursAllocated = allocated });
        var card = Render<EmployeeResourceComponent>(p => p.Add(c => c.Model, model));
        Assert.Contains(colour, card.Find(".progress-bar").ClassList);
        Assert.Contains($"{allocated}/40", card.Markup);
    }
}

// The resource allocation page narrowed to a project shows, on each card, only the hours allocated to that project.
public class ResourceAllocationPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Project_filter_keeps_only_the_allocations_on_the_chosen_project_until_its_client_is_unticked()
    {
        var client = Save("Client", """{"name": "Cedar Clinic"}""");
        var intake = Save("Project", $$"""{"name": "Intake", "clientId": "{{client}}"}""");
        var portal = Save("Project", $$"""{"name": "Patient Portal", "clientId": "{{client}}"}""");
        var employee = Save("Employee", """{"firstName": "Dana", "lastName": "Cruz"}""");
        // The sprint runs from yesterday to a week ahead, so it is current when the page loads; :s
        // writes the sortable ISO form.
        var sprint = Save("Sprint", $$"""{"name": "2026-1", "start": "{{DateTime.UtcNow.AddDays(-1):s}}", "end": "{{DateTime.UtcNow.AddDays(7):s}}"}""");
        var resource = Save("EmployeeSprintResource", $$"""{"employeeId": "{{employee}}", "sprintId": "{{sprint}}", "resourceHoursAvailable": 40}""");
        Save("EmployeeSprintResourceAllocation", $$"""{"employeeSprintResourceId": "{{resource}}", "projectId": "{{intake}}", "resourceHoursAllocated": 10}""");
        Save("EmployeeSprintResourceAllocation", $$"""{"employeeSprintResourceId": "{{resource}}", "projectId": "{{portal}}", "resourceHoursAllocated": 6}""");
        var page = Render<ResourceAllocation>();
        // Both allocations count before filtering: 10 + 6 = 16 of 40.
        page.WaitForAssertion(() => Assert.Contains("16/40", page.Markup), Wait);

        async Task Choose(string filter, string item)
        {
            // Waits until the menu is enabled before opening it.
            page.WaitForAssertion(() => Assert.False(Menu(filter).HasAttribute("disabled")), Wait);
            await page.InvokeAsync(() => Menu(filter).Click());
            await Tick(item, true);
        }
        // Finds the check label by trimmed text and raises change with the tick state on its
        // input.
        Task Tick(string item, bool ticked) => page.InvokeAsync(() => page.FindAll("label.form-check").Single(l => l.TextContent.Trim() == item).QuerySelector("input")!.Change(ticked));
        IElement Menu(string filter) => page.Find("#" + page.FindAll("label").First(l => l.TextContent.Trim() == filter).GetAttribute("for"));
        await Choose("Clients", "Cedar Clinic");
        await Choose("Projects", "Intake");

        // With only Intake chosen, the card shows its 10 hours and nothing from Patient Portal.
        page.WaitForAssertion(() => Assert.Contains("10/40", page.FindComponent<EmployeeResourceComponent>().Markup), Wait);
        Assert.DoesNotContain("Patient Portal", page.FindComponent<EmployeeResourceComponent>().Markup);

        // The clients menu is still open.
        await Tick("Cedar Clinic", false);
        page.WaitForAssertion(() => Assert.Contains("Patient Portal", page.FindComponent<EmployeeResourceComponent>().Markup), Wait);
        // Unticking the client drops the project filter, restoring both allocations and the full
        // 16/40.
        page.WaitForAssertion(() => Assert.Contains("16/40", page.Markup), Wait);
    }
}

public class EmployeeModelsTests
{
    private static List<string> Errors(object model)
    {
        var errors = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), errors, true);
        // Sorted, so the assertions do not depend on the order the validators report in.
        return errors.Select(e => e.ErrorMessage).Order().ToList();
    }

    [Fact]
    public void Sprint_resource_sums_its_allocations_and_goes_negative_when_over_allocated()
    {
        var resource = new EmployeeSprintResourceViewModel { ResourceHoursAvailable = 40 };
        resource.ResourceAllocations.Add(new EmployeeSprintResourceAllocationViewModel { ResourceHoursAllocated = 30 });
        resource.ResourceAllocations.Add(new EmployeeSprintResourceAllocationViewModel { ResourceHoursAllocated = 15 });

        // 30 + 15 = 45 allocated; 40 − 45 = −5, so the available hours go below zero rather than
        // stopping there.
        Assert.Equal((45f, -5f), (resource.ResourceHoursAllocated, resource.CalculatedHoursAvailable));
    }

    [Fact]
    public void Employee_edit_model_requires_names_email_and_dates_and_maps_its_app_user_to_the_user()
    {
        Assert.Equal(["Date hired is required", "Date of birth is required", "Email is required", "First name is required", "Last name is required"], Errors(new EmployeeEditViewModel()));
        // With every required field filled, only the malformed email is reported.
        Assert.Equal(["The Email field is not a valid e-mail address."], Errors(new EmployeeEditViewModel { FirstName = "Dana", LastName = "Cruz", Email = "dana", DateOfBirth = DateTime.Today, DateHired = DateTime.Today }));

        var entity = new EmployeeEditViewModel { Id = "e1", AppUserId = "u1", PaidSickDaysPerYear = 5, CostPerSprint = 4000 }.ToEntity();
        // ToEntity carries AppUserId into UserId, and FromEntity maps UserId back, as the next
        // line shows.
        Assert.Equal(("e1", "u1", 5, 4000m), (entity.Id, entity.UserId, entity.PaidSickDaysPerYear, entity.CostPerSprint));
        Assert.Equal("u2", EmployeeEditViewModel.FromEntity(new Employee { UserId = "u2" }).AppUserId);
    }

    [Fact]
    public void Sick_day_needs_a_date_and_its_employee_and_emails_by_default()
    {
        var model = new EmployeeSickDayEditModel();
        Assert.Equal(["Date of Sick Day is required", "Employee is required"], Errors(model));
        // A new sick day model has SendEmployeeEmail already set to true.
        Assert.True(model.SendEmployeeEmail);
    }
}
