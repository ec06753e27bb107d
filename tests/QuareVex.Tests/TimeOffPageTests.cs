/*
 * Drives the TimeOff page through its request offcanvas. NewRequest renders the page, waits out
 * its loading text and opens a blank request; Change, Switch and Save all act on that render, so
 * NewRequest must run first. Controls are found through the for attribute of their label in the
 * open offcanvas. Two facts check the grid model's status and the edit model's validation without
 * rendering.
 */
using System.ComponentModel.DataAnnotations;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Pages.Pto;
using QuareVex.Shared.Models.Pto;
using Xunit;

namespace QuareVex.Tests;

// Time-off requests are submitted through the editor and decided by a holder of ApprovePto.
public class TimeOffPageTests : ClientPageContext
{
    /// <summary>
    /// Assigned by NewRequest and read by every helper below.
    /// </summary>
    private IRenderedComponent<TimeOff> _page;

    private Task Click(Func<IElement> find) => _page.InvokeAsync(() => find().ClickAsync(new MouseEventArgs()));

    /// <summary>
    /// Finds the label with exactly this trimmed text inside the shown offcanvas and raises change
    /// on the element its for attribute names. Single fails when the label is missing or repeated.
    /// </summary>
    private Task Change(string label, object value) => _page.InvokeAsync(() =>
        _page.Find("#" + _page.FindAll(".offcanvas.show label").Single(l => l.TextContent.Trim() == label).GetAttribute("for")).ChangeAsync(new ChangeEventArgs { Value = value }));

    /// <summary>
    /// Reports whether the switch carries the checked attribute after the last render.
    /// </summary>
    private bool Switch(string label) =>
        _page.Find("#" + _page.FindAll(".offcanvas.show label").Single(l => l.TextContent.Trim() == label).GetAttribute("for")).HasAttribute("checked");

    // Save is a submit button outside the form, naming it by id.
    private Task Save() => _page.InvokeAsync(() => _page.Find("form#editForm").SubmitAsync());

    private async Task NewRequest()
    {
        _page = Render<TimeOff>();
        _page.WaitForAssertion(() => Assert.DoesNotContain("Please wait", _page.Markup), TimeSpan.FromSeconds(10));
        // The button text must equal "New Request" exactly, untrimmed.
        await Click(() => _page.FindAll("button").Single(b => b.TextContent == "New Request"));
    }

    [Fact]
    public async Task A_submitted_request_is_pending_until_approved()
    {
        await NewRequest();
        await Change("Start Date", "2025-07-14");
        await Change("End Date", "2025-07-18");
        await Save();
        _page.WaitForAssertion(() => Assert.Contains("Pending", _page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));

        // The pencil icon reopens the saved request, so turning Approved on and saving changes
        // that row's status.
        await Click(() => _page.Find("table tbody .bi-pencil-fill"));
        await Change("Approved", true);
        await Save();
        _page.WaitForAssertion(() => Assert.Contains("Approved", _page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));
        // A date entered in ISO form shows in the grid as month/day/year.
        Assert.Contains("07/14/2025", _page.Find("table tbody").TextContent);
    }

    [Fact]
    public async Task Turning_approved_on_clears_denied_and_back()
    {
        await NewRequest();
        await Change("Denied", true);
        // Turning either switch on clears the other, so at most one of the two is checked at a
        // time.
        Assert.Equal((false, true), (Switch("Approved"), Switch("Denied")));
        await Change("Approved", true);
        Assert.Equal((true, false), (Switch("Approved"), Switch("Denied")));
        await Change("Denied", true);
        Assert.Equal((false, true), (Switch("Approved"), Switch("Denied")));
    }

    [Theory]
    [InlineData(true, true, "Approved")]
    [InlineData(false, true, "Denied")]
    [InlineData(false, false, "Pending")]
    public void Grid_status_prefers_approved_and_is_pending_otherwise(bool approved, bool denied, string status) =>
        Assert.Equal(status, new EmployeePtoRequestGridViewModel { IsApproved = approved, IsDenied = denied }.Status);

    [Fact]
    public void Edit_model_requires_both_dates_and_notifies_by_default()
    {
        var model = new PtoRequestEditModel();
        var errors = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), errors, true);
        // Order sorts the messages so the check does not depend on the validator's order.
        Assert.Equal(["End Date is required", "Start Date is required"], errors.Select(e => e.ErrorMessage).Order());
        Assert.True(model.NotifyUser);
    }
}
