/*
 * Registers the app's named authorization policies on AuthorizationOptions, so it must run while
 * authorization is being configured and before any policy is looked up by name. Each policy is a
 * RequireAssertion over the current user's claims through HasClaimAnyValue, given a claim type and
 * the accepted values. A fixed set checks the AccountType claim, and two check Permission values
 * with a System Admin bypass. The rest are generated by reflection over Permissions, one per
 * static property value, which serves as both the policy name and the required Permission claim.
 */
using Microsoft.AspNetCore.Authorization;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Constants.Permission;

using System;
using System.Reflection;

namespace QuareVex.Shared.Config
{
    public static class PolicyConfig
    {
        public static void AddPolicies(this AuthorizationOptions options)
        {
            options.AddPolicy("System Admin", policy =>
            {
                policy.RequireAssertion(context => context.User.Claims.HasClaimAnyValue("AccountType", "System Admin"));
            });
            options.AddPolicy("Company or System Admin", policy =>
            {
                policy.RequireAssertion(context => context.User.Claims.HasClaimAnyValue("AccountType", "Company User", "System Admin"));
            });
            options.AddPolicy("Company User", policy =>
            {
                policy.RequireAssertion(context => context.User.Claims.HasClaimAnyValue("AccountType", "Company User"));
            });
            options.AddPolicy("Customer User", policy =>
            {
                policy.RequireAssertion(context => context.User.Claims.HasClaimAnyValue("AccountType", "Customer User"));
            });
            options.AddPolicy("Edit User or Edit Client Details", policy =>
            {
                policy.RequireAssertion(context =>
                                context.User.Claims.HasClaimAnyValue(
                                    "Permission", "Permissions.Clients.EditDetails", "Permissions.UserManagement.EditUsers") || context.User.Claims.HasClaimAnyValue("AccountType", "System Admin")
                                    );
            });
            options.AddPolicy("Impersonate users", policy =>
            {
                policy.RequireAssertion(context => context.User.Claims.HasClaimAnyValue("Permission", "Permissions.UserManagement.ImpersonateCompanyUsers",
					"Permissions.UserManagement.ImpersonateCustomerUsers") || context.User.Claims.HasClaimAnyValue("AccountType", "System Admin"));
            });

            // GetNestedTypes with no arguments returns only public nested types, so a non-public
            // permission group gets no policies.
            Type[] nestedTypes = typeof(Permissions).GetNestedTypes();
            foreach (Type type in nestedTypes)
            {
                // Only static properties, declared or inherited, are read here; fields, including
                // const fields, are never picked up.
                var constFields = type.GetProperties(BindingFlags.Static |
                            BindingFlags.NonPublic |
                            BindingFlags.Public |
                            BindingFlags.FlattenHierarchy);

                foreach (PropertyInfo fieldInfo in constFields)
                {
                    object propertyValue = fieldInfo.GetValue(null);

                    if (propertyValue == null) continue;
                    string claimValue = propertyValue.ToString();
                    if (string.IsNullOrEmpty(claimValue)) continue;

                    // claimValue is declared inside the loop, so each lambda captures its own
                    // value. For a value such as "Permissions.Clients.EditDetails", the policy of
                    // that name passes with that Permission claim or with a System Admin
                    // AccountType.
                    options.AddPolicy(claimValue, policy =>
                    {
                        policy.RequireAssertion(context => context.User.Claims.HasClaimAnyValue("Permission", claimValue)
                                        || context.User.Claims.HasClaimAnyValue("AccountType", "System Admin"));
                    });
                }
            }
        }
    }
}
