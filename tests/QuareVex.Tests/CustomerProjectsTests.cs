/*
 * Covers what a customer user sees of projects. The page tests store a client, a customer user
 * linked to it and their records. They then replace the authentication state with that user's
 * principal and sign the same user in over HTTP, so both the rendered page and the API calls act
 * as that customer. The remaining tests check view model colours, initials and validation
 * directly.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuareVex.Client.Pages.Customer.Projects;
using QuareVex.Server;
using QuareVex.Shared.Models.Customers.Projects;
using CustomerProjects = QuareVex.Client.Pages.Customer.Projects.Index;
using Xunit;

namespace QuareVex.Tests;

// A customer user's projects page creates a project for the user's client and lists the client's projects only.
public class CustomerProjectsTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public void Projects_page_creates_a_project_and_lists_only_the_clients_projects()
    {
        var acme = Save("Client", """{ "name": "Acme" }""");
        // A project of another client, which the customer must not see.
        Save("Project", $$"""{ "name": "Shop", "isActive": true, "clientId": "{{Save("Client", """{ "name": "Globex" }""")}}" }""");
        var carol = Save("User", $$"""{ "firstName": "Carol", "lastName": "Buyer", "email": "carol@acme.test", "clientId": "{{acme}}", "accountTypes": ["Customer User"] }""");
        // Swaps the registered provider for one that always reports the stored user as signed in;
        // Account.Principal builds that principal from the store.
        Services.RemoveAll<AuthenticationStateProvider>();
        Services.AddSingleton<AuthenticationStateProvider>(new SignedIn(Account.Principal(Store, Store.Find("User", carol)!)));
        // Also signs the user in through the login endpoint, so API requests run as that user.
        // Wait blocks here because the test method is synchronous.
        Services.GetRequiredService<HttpClient>().PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userId"] = carol })).Wait();

        var page = Render<CustomerProjects>();
        // Retries the click until the New Project button has rendered.
        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Contains("New Project")).Click(), Wait);
        page.WaitForAssertion(() => page.Find(".offcanvas.show input").Change("Portal Revamp"), Wait);
        page.Find(".offcanvas.show form").Submit();

        // Only the new project is listed, and the other client's project is left out.
        page.WaitForAssertion(() => Assert.Equal(["Portal Revamp"], page.FindAll(".flex-wrap h5").Select(h => h.TextContent.Trim())), Wait);
    }

    [Fact]
    public async Task The_story_editors_Save_stores_the_story_and_closes_the_panel()
    {
        var acme = Save("Client", """{ "name": "Acme" }""");
        var project = Save("Project", $$"""{ "name": "Portal", "isActive": true, "clientId": "{{acme}}" }""");
        var epic = Save("ProjectEpic", $$"""{ "name": "Checkout", "projectId": "{{project}}" }""");
        var carol = Save("User", $$"""{ "firstName": "Carol", "lastName": "Buyer", "email": "carol@acme.test", "clientId": "{{acme}}", "accountTypes": ["Customer User"] }""");
        Services.RemoveAll<AuthenticationStateProvider>();
        Services.AddSingleton<AuthenticationStateProvider>(new SignedIn(Account.Principal(Store, Store.Find("User", carol)!)));
        await Services.GetRequiredService<HttpClient>().PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userId"] = carol }));

        var editor = Render<ProjectStoryEditOffcanvas>();
        // Opens the panel on a new story in the given project and epic.
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(project, epic));
        editor.WaitForAssertion(() => Assert.Contains("New Story", editor.Find(".offcanvas.show").TextContent), Wait);
        await editor.InvokeAsync(() => editor.FindAll("label").First(l => l.TextContent.Trim() == "Story Name").ParentElement!.QuerySelector("input")!.Change("Pay by card"));
        // The click is awaited to its end, so the panel is seen as the Save left it.
        await editor.InvokeAsync(() => editor.FindAll(".offcanvas.show button").Last(b => b.TextContent.Trim() == "Save").ClickAsync(new MouseEventArgs()));

        // The story is stored under the epic, with the typed name.
        editor.WaitForAssertion(() => Assert.Equal(["Pay by card"], Store["ProjectStory"].Where(s => (string)s["epicId"] == epic).Select(s => (string)s["name"])), Wait);
        editor.WaitForAssertion(() => Assert.Empty(editor.FindAll(".offcanvas.show")), Wait);
    }

    /// <summary>
    /// Colours are compared as the exact rgba strings the model returns, each at half opacity.
    /// </summary>
    [Theory]
    [InlineData("7d184365-e7bf-4bef-beff-0cdab31cf75a", "rgba(179, 217, 169, .5)")]
    [InlineData("403c824e-a2b3-4df6-9568-84dc85a593f4", "rgba(217, 65, 46, .5)")]
    [InlineData(null, "rgba(158, 155, 155, .5)")]
    public void Story_border_color_follows_its_priority_and_is_grey_without_one(string? priorityId, string color) =>
        Assert.Equal(color, new CustomerProjectStoryViewModel { PriorityId = priorityId }.BorderColor);

    [Fact]
    public void Comment_initials_take_each_word_of_the_author_skipping_extra_spaces()
    {
        // Double and trailing spaces are skipped, so three words give three initials; with no
        // author the initials are null.
        Assert.Equal("ALM", new CustomerProjectCommentViewModel { CreatedBy = "Ann  Lee Moss " }.CreatedByInitials);
        Assert.Equal("CB", new CustomerProjectStoryCommentViewModel { CreatedBy = "Carol Buyer" }.CreatedByInitials);
        Assert.Null(new CustomerProjectCommentViewModel().CreatedByInitials);
    }

    [Fact]
    public void Project_edit_model_asks_for_a_name()
    {
        var model = new CustomerProjectEditModel { CustomerDescription = "Portal rebuild" };
        var errors = new List<ValidationResult>();

        // All properties are validated, and only the missing name fails, with its own message.
        Assert.False(Validator.TryValidateObject(model, new ValidationContext(model), errors, true));
        Assert.Equal(["Project name is required"], errors.Select(e => e.ErrorMessage));
        model.Name = "Portal Revamp";
        Assert.True(Validator.TryValidateObject(model, new ValidationContext(model), null, true));
    }

    /// <summary>
    /// Returns the same principal on every call, so the page always sees the one signed-in user.
    /// </summary>
    private sealed class SignedIn(ClaimsPrincipal user) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(user));
    }
}
