/*
 * Drives the account types administration page through its rendered markup. OpenEditor renders the
 * page, waits for its three account types, opens one type's side panel and switches to a tab. The
 * tests then tick checkboxes, save, and read the result back through AccountTypeService. Click,
 * ShowTab and Tick each run inside the renderer's InvokeAsync, so every lookup and its event act
 * on the same render. They read _page, so they must follow OpenEditor. The last test checks the
 * entity mapping on its own, with no page rendered.
 */
using System.ComponentModel;
using System.Reflection;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Services.Api.AccountTypes;
using QuareVex.Shared.Constants.Permission;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.AccountTypes;
using AccountTypesIndex = QuareVex.Client.Pages.Administration.AccountTypes.Index;
using Xunit;

namespace QuareVex.Tests;

// The account types page edits what a type allows and what it gives by default.
public class AccountTypesPageTests : ClientPageContext
{
    /// <summary>
    /// Set only by OpenEditor, and every helper below reads it, so no helper may run before a page
    /// is rendered.
    /// </summary>
    private IRenderedComponent<AccountTypesIndex> _page;

    // Finds and clicks in one go on the renderer's thread, and waits for the handler.
    private Task Click(Func<IElement> find) => _page.InvokeAsync(() => find().ClickAsync(new MouseEventArgs()));

    /// <summary>
    /// Matches a tab link in the open panel by its exact, untrimmed text; Single throws if no tab,
    /// or more than one, has that name.
    /// </summary>
    private Task ShowTab(string tab) => Click(() => _page.FindAll(".offcanvas.show .nav-link").Single(t => t.TextContent == tab));

    /// <summary>
    /// Sends a change event with Value true to the input of the option whose trimmed text equals
    /// label, which ticks the checkbox without a click.
    /// </summary>
    private Task Tick(string label) => _page.InvokeAsync(() => _page.FindAll(".offcanvas.show .form-check")
        .Single(c => c.TextContent.Trim() == label).QuerySelector("input")!.ChangeAsync(new ChangeEventArgs { Value = true }));

    private async Task OpenEditor(string accountType, string tab)
    {
        _page = Render<AccountTypesIndex>();
        // The grid loads asynchronously, so this retries for up to ten seconds until all three
        // account type rows are present.
        _page.WaitForAssertion(() => Assert.Equal(3, _page.FindAll("table tbody tr").Count), TimeSpan.FromSeconds(10));
        // The row's first icon opens the editor, and the heading check below confirms the panel
        // belongs to the chosen type.
        await Click(() => _page.FindAll("table tbody tr").Single(r => r.TextContent.Contains(accountType)).QuerySelector("i")!);
        Assert.Equal(accountType, _page.Find(".offcanvas.show h5.mb-0").TextContent);
        await ShowTab(tab);
    }

    [Fact]
    public async Task Allowing_a_permission_saves_it_on_the_account_type()
    {
        await OpenEditor("Company User", "Permissions Allowed");
        Assert.Equal(new[] { "Company User", "Customer User", "System Admin" }, _page.FindAll("table tbody tr").Select(r => r.TextContent.Trim()).Order());

        await Tick("Edit Users");
        await Click(() => _page.FindAll(".offcanvas.show button").Single(b => b.TextContent.Trim() == "Save"));
        // Saving closes the panel, so no shown offcanvas remains.
        Assert.Empty(_page.FindAll(".offcanvas.show"));

        var saved = await Services.GetRequiredService<AccountTypeService>().GetByName("Company User");
        // Exactly the one ticked permission is stored, so the type started with nothing allowed.
        Assert.Equal(new[] { Permissions.UserManagement.EditUsers }, saved.PermissionsAllowed);
    }

    [Fact]
    public async Task Permissions_tab_lists_every_permission_once_under_its_group()
    {
        await OpenEditor("System Admin", "Permissions Allowed");

        // Builds group/permission pairs by reflection: each nested type of Permissions is a group,
        // and its non-public static properties are its permissions. Both names come from
        // DisplayNameAttribute.
        var expected = typeof(Permissions).GetNestedTypes().SelectMany(group => group
            .GetProperties(BindingFlags.NonPublic | BindingFlags.Static)
            .Select(p => group.GetCustomAttribute<DisplayNameAttribute>()!.DisplayName + "/" + p.GetCustomAttribute<DisplayNameAttribute>()!.DisplayName)).ToList();
        var shown = _page.FindAll(".offcanvas.show .card").SelectMany(card => card.QuerySelectorAll(".form-check")
            .Select(c => card.QuerySelector("p")!.TextContent + "/" + c.TextContent.Trim())).ToList();
        // Comparing the sorted lists lets the order differ but not the duplicates, so each
        // permission must appear exactly once. The counts pin 63 permissions across 20 groups.
        Assert.Equal(63, shown.Count);
        Assert.Equal(20, typeof(Permissions).GetNestedTypes().Length);
        Assert.Equal(expected.Order(), shown.Order());
    }

    [Fact]
    public async Task Defaults_tab_offers_only_the_allowed_permissions()
    {
        await OpenEditor("Customer User", "Permission Defaults");
        // Customer User starts with nothing allowed, so the defaults tab offers no group cards.
        Assert.Empty(_page.FindAll(".offcanvas.show .card"));

        await ShowTab("Permissions Allowed");
        // The tick is never saved, so the defaults tab must follow the panel's unsaved allowed
        // set.
        await Tick("View Employees");
        await ShowTab("Permission Defaults");

        Assert.Equal("Human Resources", _page.Find(".offcanvas.show .card p").TextContent);
        Assert.Equal(new[] { "View Employees" }, _page.FindAll(".offcanvas.show .form-check").Select(c => c.TextContent.Trim()));
    }

    [Fact]
    public void ApplyChangesFrom_takes_the_models_id_and_name()
    {
        var entity = new AccountType { Id = "old", Name = "Old" };
        entity.ApplyChangesFrom(new AccountTypeEditModel { Id = "Company User", Name = "Company User" });
        // Both the Id and the Name are taken from the model.
        Assert.Equal(("Company User", "Company User"), (entity.Id, entity.Name));
    }
}
