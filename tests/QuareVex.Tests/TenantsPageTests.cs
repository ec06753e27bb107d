/*
 * Adds a tenant and an integration through their admin pages with bUnit, then checks the tenant
 * and environment models and the seeded integration types without rendering. In a fresh Store,
 * each integration type row names a settings model and an editor component by class name. The
 * second model test resolves both by reflection and round-trips the settings through
 * System.Text.Json. The local Errors helper returns validation messages in the order they are
 * reported.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using Bunit;
using QuareVex.Client.Pages.Administration.Integrations;
using QuareVex.Client.Pages.Administration.Tenants;
using QuareVex.Server;
using QuareVex.Shared.Models.Environments;
using QuareVex.Shared.Models.Tenants;
using Xunit;

namespace QuareVex.Tests;

// Tenants are added through the tenant page's editor and listed; an integration's type settings come back in its editor.
public class TenantsPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Adding_a_tenant_lists_it_and_an_integration_keeps_its_token()
    {
        var tenants = Render<TenantGridPage>();
        // The seeded tenant must be listed before Add Tenant is used, so the grid has finished
        // loading.
        tenants.WaitForAssertion(() => Assert.Contains("QuareVex", tenants.Find("table tbody").TextContent), Wait);
        tenants.FindAll("button").First(b => b.TextContent == "Add Tenant").Click();
        // Waiting for the .show class means the offcanvas editor has opened.
        tenants.WaitForElement(".offcanvas.show input[placeholder='Tenant Name']", Wait).Change("Northwind");
        tenants.Find("#TenantForm").Submit();
        // Only a name was entered, so the Active badge on the new row is the default state.
        tenants.WaitForAssertion(() => Assert.Contains(tenants.FindAll("table tbody tr"), r => r.TextContent.Contains("Northwind") && r.QuerySelector(".badge")?.TextContent == "Active"), Wait);

        var integrations = Render<Integrations>();
        integrations.WaitForAssertion(() => Assert.Contains("There are no integrations", integrations.Markup), Wait);
        // Awaited: the editor loads the integration types before the form is filled in.
        await integrations.FindAll("button").First(b => b.TextContent == "Add Integration").ClickAsync(new());
        // The type is chosen first so that its settings inputs, such as API Token, exist to be
        // filled.
        integrations.Find("select").Change(integrations.FindAll("option").First(o => o.TextContent == "Slack").GetAttribute("value"));
        Input(integrations, "Name").Change("Team Slack");
        Input(integrations, "API Token").Change("xoxb-123");
        integrations.Find(".offcanvas form").Submit();
        integrations.WaitForAssertion(() => Assert.Contains("Team Slack", integrations.Find(".card-body").TextContent), Wait);

        // Reopening the saved integration must load the token back into its editor.
        await integrations.Find(".card-body .bi-pencil-fill").ClickAsync(new());
        Assert.Equal("xoxb-123", Input(integrations, "API Token").GetAttribute("value"));
    }

    /// <summary>
    /// Matches label text exactly, without trimming, unlike the helpers in the other page tests.
    /// </summary>
    private static AngleSharp.Dom.IElement Input(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string label) =>
        page.Find("#" + page.FindAll("label").First(l => l.TextContent == label).GetAttribute("for"));
}

public class TenantModelTests
{
    [Fact]
    public void Edit_models_map_to_their_entities_and_require_a_name()
    {
        var tenant = new TenantEditModel { Id = "t1", Name = "Northwind", IsActive = false }.ToEntity();
        Assert.Equal(("t1", "Northwind", false), (tenant.Id, tenant.Name, tenant.IsActive));
        var environment = new EnvironmentEditModel { Name = "Production", Description = "live", CompareOrder = 3, IsReleaseDestination = true, DevOpsManualQueueOnReleaseActions = true }.ToEntity();
        // The environment's Id stays null and IsActive comes out true though it was never set,
        // while DevOpsAutoQueueOnReleaseUpdates stays false.
        Assert.Equal((null, "Production", "live", 3, true, true, false, true),
            (environment.Id, environment.Name, environment.Description, environment.CompareOrder, environment.IsActive, environment.IsReleaseDestination, environment.DevOpsAutoQueueOnReleaseUpdates, environment.DevOpsManualQueueOnReleaseActions));

        Assert.Equal(["The Tenant Name field is required."], Errors(new TenantEditModel()));
        // 201 characters is one over the 200 limit.
        Assert.Equal(["The field Tenant Name must be a string with a maximum length of 200."], Errors(new TenantEditModel { Name = new string('x', 201) }));
        Assert.Equal(["Environment Name is required"], Errors(new EnvironmentEditModel()));
    }

    [Fact]
    public void Seeded_integration_types_resolve_their_model_and_editor_and_keep_their_settings()
    {
        // A new Store comes seeded with its integration types; the names are sorted so the check
        // does not depend on stored order.
        var types = new Store()["TenantIntegrationType"];
        Assert.Equal(["Azure DevOps", "Slack", "Zoho Mail"], types.Select(t => t["name"]!.ToString()).Order());
        foreach (var type in types)
        {
            // Resolved by name as the integration editor resolves them.
            var model = Type.GetType("QuareVex.Shared.Models.TenantIntegrationTypeModels." + type["modelName"] + ", QuareVex.Shared");
            Assert.NotNull(typeof(IntegrationEditOffcanvas).Assembly.GetType("QuareVex.Client.Components.TenantIntegrations." + type["componentName"]));
            var settings = Activator.CreateInstance(model!)!;
            foreach (var property in model!.GetProperties())
                property.SetValue(settings, property.Name + "-1");
            var typeData = JsonSerializer.Serialize(settings);
            // Serializing, reading back as the model type and serializing again must give
            // identical text.
            Assert.Equal(typeData, JsonSerializer.Serialize(JsonSerializer.Deserialize(typeData, model)));
        }
    }

    private static string[] Errors(object model)
    {
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        return results.Select(r => r.ErrorMessage!).ToArray();
    }
}
