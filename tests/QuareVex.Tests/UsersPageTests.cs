/*
 * Tests the user grid page and the user edit model against the in-memory Store. AddUser renders
 * UserGridPage with route parameters, waits for loading to finish and opens the Add User
 * offcanvas. The Change and AccountTypeSelect helpers then find controls through their labels' for
 * attributes. A user's available permissions come from the chosen account type, so the facts first
 * allow Edit Users for the company-user type through AccountTypeService. One theory swaps in its
 * own authentication state to check which account type is offered for each viewer and route.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuareVex.Client.Pages.Administration.Users;
using QuareVex.Client.Services.Api.AccountTypes;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Server;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Permission;
using QuareVex.Shared.Models.AccountTypes;
using QuareVex.Shared.Models.Users;
using Xunit;

namespace QuareVex.Tests;

// The users page adds users of the types the viewer may give, with their permissions.
public class UsersPageTests : ClientPageContext
{
    private IRenderedComponent<UserGridPage> _page;

    /// <summary>
    /// The first stored tenant's id, passed to the page as its TenantId parameter.
    /// </summary>
    private string TenantId => Store.Id(Store["Tenant"][0]);

    private Task Click(Func<IElement> find) => _page.InvokeAsync(() => find().ClickAsync(new MouseEventArgs()));

    private Task Change(string label, object value) => _page.InvokeAsync(() =>
        _page.Find("#" + _page.FindAll(".offcanvas.show label").Single(l => l.TextContent.Trim() == label).GetAttribute("for")).ChangeAsync(new ChangeEventArgs { Value = value }));

    /// <summary>
    /// Matches the label's text without trimming, unlike Change.
    /// </summary>
    private IElement AccountTypeSelect => _page.Find("#" + _page.FindAll(".offcanvas.show label").Single(l => l.TextContent == "Account Type").GetAttribute("for"));

    private async Task AddUser(Action<ComponentParameterCollectionBuilder<UserGridPage>> route)
    {
        _page = Render(route);
        _page.WaitForAssertion(() => Assert.DoesNotContain("Please wait", _page.Markup), TimeSpan.FromSeconds(10));
        await Click(() => _page.FindAll("button").Single(b => b.TextContent == "Add User"));
    }

    [Fact]
    public async Task Adding_a_company_user_with_a_permission_lists_it_and_keeps_the_permission()
    {
        // Allows Edit Users for the company-user type, so that permission is offered once the type
        // is chosen.
        await Services.GetRequiredService<AccountTypeService>().Update(new AccountTypeEditModel
        {
            Id = AccountType.CompanyUser, Name = AccountType.CompanyUser, PermissionsAllowed = [Permissions.UserManagement.EditUsers]
        });
        await AddUser(p => p.Add(x => x.TenantId, TenantId));
        await Change("First Name", "Pat");
        await Change("Last Name", "Lee");
        await Change("Email", "pat.lee@quarevex.test");
        // The type is chosen by option text, but the change event carries the option's value.
        await _page.InvokeAsync(() => AccountTypeSelect.ChangeAsync(new ChangeEventArgs
        {
            Value = AccountTypeSelect.QuerySelectorAll("option").Single(o => o.TextContent == AccountType.CompanyUser).GetAttribute("value")
        }));
        await Click(() => _page.FindAll(".offcanvas.show .nav-link").Single(t => t.TextContent == "Permissions"));
        await Change("Edit Users", true);
        // Save is a submit button outside the form, naming it by id.
        await _page.InvokeAsync(() => _page.Find("form#" + _page.FindAll(".offcanvas.show button").Single(b => b.TextContent == "Save").GetAttribute("form")).SubmitAsync());

        _page.WaitForAssertion(() => Assert.Contains("Pat", _page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));
        var pat = Store["User"].Single(u => u["email"]?.ToString() == "pat.lee@quarevex.test");
        // The permission is read back through the service as well as checked on screen, which
        // shows it was stored with the user.
        var permissions = await Services.GetRequiredService<UserService>().GetUserPermissions(Store.Id(pat));
        Assert.Equal([Permissions.UserManagement.EditUsers], permissions.Select(p => p.ClaimValue));
    }

    [Fact]
    public async Task Adding_a_user_after_editing_one_shows_no_permissions_before_an_account_type_is_chosen()
    {
        await Services.GetRequiredService<AccountTypeService>().Update(new AccountTypeEditModel
        {
            Id = AccountType.CompanyUser, Name = AccountType.CompanyUser, PermissionsAllowed = [Permissions.UserManagement.EditUsers]
        });
        var users = Services.GetRequiredService<UserService>();
        // The existing user is given the permission before the page renders, so its edit form
        // shows it.
        var dana = await users.Add(new UserEditModel { FirstName = "Dana", LastName = "Cruz", Email = "dana.cruz@quarevex.test", AccountType = AccountType.CompanyUser, TenantId = TenantId });
        await users.UpdateUserPermissions([Permissions.UserManagement.EditUsers], dana.Data);
        _page = Render<UserGridPage>(p => p.Add(x => x.TenantId, TenantId));
        _page.WaitForAssertion(() => Assert.Contains("Dana", _page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));

        // Editing the existing user first leaves the editor having shown a company-user type and
        // its permission.
        await Click(() => _page.FindAll("table tbody tr").Single(r => r.TextContent.Contains("Dana")).QuerySelector(".bi-pencil-fill")!);
        _page.WaitForAssertion(() => Assert.Equal("Dana", _page.Find("#" + _page.FindAll(".offcanvas.show label").Single(l => l.TextContent.Trim() == "First Name").GetAttribute("for")).GetAttribute("value")), TimeSpan.FromSeconds(10));
        await Click(() => _page.FindAll(".offcanvas.show .nav-link").Single(t => t.TextContent == "Permissions"));
        _page.WaitForAssertion(() => Assert.Contains(_page.FindAll(".offcanvas.show label"), l => l.TextContent.Trim() == "Edit Users"), TimeSpan.FromSeconds(10));
        await Click(() => _page.FindAll(".offcanvas.show button").Single(b => b.TextContent.Trim() == "Close"));
        _page.WaitForAssertion(() => Assert.Empty(_page.FindAll(".offcanvas.show")), TimeSpan.FromSeconds(10));

        await Click(() => _page.FindAll("button").Single(b => b.TextContent == "Add User"));
        // A new user opens with an empty account type. The Permissions tab must then show no Edit
        // Users switch, so nothing carries over from the user edited before.
        _page.WaitForAssertion(() => Assert.Equal("", AccountTypeSelect.GetAttribute("value")), TimeSpan.FromSeconds(10));
        await Click(() => _page.FindAll(".offcanvas.show .nav-link").Single(t => t.TextContent == "Permissions"));
        _page.WaitForAssertion(() => Assert.DoesNotContain(_page.FindAll(".offcanvas.show label"), l => l.TextContent.Trim() == "Edit Users"), TimeSpan.FromSeconds(10));
    }

    [Theory]
    [InlineData(true, null, AccountType.SystemAdmin)]
    [InlineData(true, "tenant", AccountType.CompanyUser)]
    [InlineData(true, "client", AccountType.SystemAdmin)]
    [InlineData(false, null, AccountType.CompanyUser)]
    [InlineData(false, "client", AccountType.CustomerUser)]
    public async Task Offered_account_types_follow_viewer_and_route(bool admin, string route, string offered)
    {
        // For non-admin cases the authentication provider is replaced by a viewer with the
        // company-user type and Edit Users. RemoveAll before AddSingleton leaves this as the only
        // registration, while admin cases keep the default provider.
        if (!admin)
        {
            Services.RemoveAll<AuthenticationStateProvider>();
            Services.AddSingleton<AuthenticationStateProvider>(new Viewer(new ClaimsPrincipal(new ClaimsIdentity(
            [
                new(ClaimType.UserId, "pat"), new(ClaimType.AccountType, AccountType.CompanyUser), new(ClaimType.Permission, Permissions.UserManagement.EditUsers)
            ], "test"))));
        }
        // The client is saved under the tenant, giving the client route a real id.
        var clientId = Store.Id(Store.Save("Client", new JsonObject { ["name"] = "Acme" }, null, TenantId));

        // The route value picks the parameter: "tenant" sets TenantId, "client" sets ClientId, and
        // null sets neither. For example, a non-admin on the client route is offered only
        // CustomerUser.
        await AddUser(p => p.Add(x => x.TenantId, route == "tenant" ? TenantId : null).Add(x => x.ClientId, route == "client" ? clientId : null));

        // Exactly one type must follow the placeholder option.
        Assert.Equal(["Select...", offered], AccountTypeSelect.QuerySelectorAll("option").Select(o => o.TextContent));
    }

    [Fact]
    public void UserEditModel_rejects_a_bad_entry_and_maps_the_email_to_the_user_name()
    {
        var model = new UserEditModel { FirstName = "Alex", Email = "alex@" };
        var errors = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), errors, true);
        // The messages are sorted so the comparison does not depend on the validator's order.
        Assert.Equal(["Account Type is required", "The Email field is not a valid e-mail address.", "The Last Name field is required."],
            errors.Select(e => e.ErrorMessage).Order());

        // Once the two fields are fixed, ToEntity keeps the email as the user name and upper-cases
        // it for both normalized fields. It joins first and last name with a space.
        model.Email = "Alex.Kim@quarevex.test";
        model.LastName = "Kim";
        var user = model.ToEntity();
        Assert.Equal(("Alex.Kim@quarevex.test", "ALEX.KIM@QUAREVEX.TEST", "ALEX.KIM@QUAREVEX.TEST", "Alex Kim"),
            (user.UserName, user.NormalizedUserName, user.NormalizedEmail, user.Name));
    }

    /// <summary>
    /// Returns the same fixed principal on every authentication-state request.
    /// </summary>
    private sealed class Viewer(ClaimsPrincipal user) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(user));
    }
}
