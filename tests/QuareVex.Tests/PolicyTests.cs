/*
 * Registers the application's policies once on a bare AuthorizationOptions and evaluates them with
 * no host. Passes builds a principal from permission claims and an optional account type, then
 * runs each requirement of the policy that is its own handler. The theories map account types and
 * permissions to a pass or a fail, and a reflection check ties every permission constant to a
 * registered policy.
 */
using System.Reflection;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Shared.Config;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Permission;
using Xunit;

namespace QuareVex.Tests;

public class PolicyTests
{
    private static readonly AuthorizationOptions Options = CreateOptions();

    private static AuthorizationOptions CreateOptions()
    {
        var options = new AuthorizationOptions();
        options.AddPolicies();
        return options;
    }

    /// <summary>
    /// A null accountType leaves the principal with no account type claim.
    /// </summary>
    private static async Task<bool> Passes(string policyName, string accountType, params string[] permissions)
    {
        var claims = permissions.Select(p => new Claim(ClaimType.Permission, p)).ToList();
        if (accountType != null)
            claims.Add(new Claim(ClaimType.AccountType, accountType));
        var policy = Options.GetPolicy(policyName);
        Assert.NotNull(policy);
        var context = new AuthorizationHandlerContext(policy.Requirements, new ClaimsPrincipal(new ClaimsIdentity(claims, "test")), null);
        // Only requirements that handle themselves are run; any other stays unmet, and
        // HasSucceeded is false unless every requirement succeeded and none failed.
        foreach (var handler in policy.Requirements.OfType<IAuthorizationHandler>())
            await handler.HandleAsync(context);
        return context.HasSucceeded;
    }

    /// <summary>
    /// SystemAdmin and CompanyUser exclude each other, CompanyOrSystemAdmin admits either, and
    /// CustomerUser fails with no account type.
    /// </summary>
    [Theory]
    [InlineData(Policies.SystemAdmin, AccountType.SystemAdmin, true)]
    [InlineData(Policies.SystemAdmin, AccountType.CompanyUser, false)]
    [InlineData(Policies.CompanyOrSystemAdmin, AccountType.CompanyUser, true)]
    [InlineData(Policies.CompanyOrSystemAdmin, AccountType.SystemAdmin, true)]
    [InlineData(Policies.CompanyOrSystemAdmin, AccountType.CustomerUser, false)]
    [InlineData(Policies.CompanyUser, AccountType.CompanyUser, true)]
    [InlineData(Policies.CompanyUser, AccountType.SystemAdmin, false)]
    [InlineData(Policies.CustomerUser, AccountType.CustomerUser, true)]
    [InlineData(Policies.CustomerUser, AccountType.CompanyUser, false)]
    [InlineData(Policies.CustomerUser, null, false)]
    public async Task AccountTypePolicies(string policy, string accountType, bool expected)
        => Assert.Equal(expected, await Passes(policy, accountType));

    /// <summary>
    /// EditUsers passes on either listed permission or for a system admin holding none;
    /// Billing.Quickbooks likewise passes a system admin with no permission.
    /// </summary>
    [Theory]
    [InlineData(Policies.EditUsers, AccountType.CompanyUser, Permissions.Clients.EditDetails, true)]
    [InlineData(Policies.EditUsers, AccountType.CompanyUser, Permissions.UserManagement.EditUsers, true)]
    [InlineData(Policies.EditUsers, AccountType.CompanyUser, Permissions.Applications.View, false)]
    [InlineData(Policies.EditUsers, AccountType.SystemAdmin, null, true)]
    [InlineData(Policies.Impersonate, AccountType.CompanyUser, Permissions.UserManagement.ImpersonateCustomerUsers, true)]
    [InlineData(Policies.Impersonate, AccountType.CompanyUser, null, false)]
    [InlineData(Permissions.Applications.Edit, AccountType.CompanyUser, Permissions.Applications.Edit, true)]
    [InlineData(Permissions.Applications.Edit, AccountType.CompanyUser, Permissions.Applications.View, false)]
    [InlineData(Permissions.Applications.Edit, AccountType.CustomerUser, null, false)]
    [InlineData(Permissions.Billing.Quickbooks, AccountType.SystemAdmin, null, true)]
    public async Task PermissionPolicies(string policy, string accountType, string permission, bool expected)
        => Assert.Equal(expected, await Passes(policy, accountType, permission == null ? [] : [permission]));

    [Fact]
    public void EveryPermissionConstantHasItsPolicy()
    {
        // Collects the values of every public constant in the nested classes of Permissions;
        // NotEmpty keeps the check from passing on an empty list.
        var values = typeof(Permissions).GetNestedTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(f => f.IsLiteral)
            .Select(f => (string)f.GetRawConstantValue())
            .ToList();
        Assert.NotEmpty(values);
        Assert.All(values, v => Assert.NotNull(Options.GetPolicy(v)));
    }
}
