/*
 * Drives the project post pages through the client services and the test host's store. A reply
 * typed into the offcanvas editor must appear under its post. Moving a post to another client must
 * drop the users ticked under the first client. The post, reply and filter models must carry their
 * validation messages and defaults. The UI tests wait for each asynchronous load before the next
 * step, because a select's options arrive only after the previous choice has been handled.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Projects;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Server;
using QuareVex.Shared.Models.Projects;
using Xunit;

namespace QuareVex.Tests;

// A project discussion post gets replies on its details page.
public class ProjectPostsTests : ClientPageContext
{
    // The page's hub connection needs a listening host.
    public ProjectPostsTests() => UseSilentHubHost();

    [Fact]
    public async Task A_reply_saved_in_the_reply_editor_shows_under_the_post()
    {
        // Creates the post through ProjectService, then reads it back from the post grid to learn
        // its id.
        var projects = Services.GetRequiredService<ProjectService>();
        await projects.CreateProjectPost(new ProjectPostEditModel { Title = "Launch date", Body = "Is 1 June fine?", ClientId = "c1", ProjectId = "p1" });
        // Single asserts that exactly one post exists, so any other stored post would fail the
        // test here.
        var post = (await projects.GetProjectPosts(new ProjectPostGridFilterModel())).CurrentPageData.Single();

        var page = Render<PostDetails>(p => p.Add(x => x.PostId, post.Id));
        // Replies (0) shows that the post and its replies have loaded before the editor is opened.
        page.WaitForAssertion(() => Assert.Contains("Replies (0)", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Add Reply").ClickAsync(new MouseEventArgs()));
        // Find throws until the offcanvas is shown with its textarea, and WaitForAssertion retries
        // through that.
        page.WaitForAssertion(() => page.Find(".offcanvas.show textarea"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find(".offcanvas.show textarea").ChangeAsync(new ChangeEventArgs { Value = "Yes, 1 June works" }));
        await page.InvokeAsync(() => page.Find("form#post-edit-form").SubmitAsync());

        // The count rising to 1 shows the page reloaded its replies after the submit.
        page.WaitForAssertion(() => Assert.Contains("Replies (1)", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Yes, 1 June works", page.Markup);
    }

    [Fact]
    public async Task A_post_moved_to_another_client_drops_the_first_clients_users()
    {
        // Save stores a record of the named type from JSON and returns its id, which the later
        // records use as a reference.
        var acme = Save("Client", """{ "name": "Acme", "isActive": true }""");
        var globex = Save("Client", """{ "name": "Globex", "isActive": true }""");
        Save("Project", $$"""{ "name": "Portal", "clientId": "{{acme}}" }""");
        var kiosk = Save("Project", $$"""{ "name": "Kiosk", "clientId": "{{globex}}" }""");
        var ann = Save("User", $$"""{ "firstName": "Ann", "lastName": "Lee", "clientId": "{{acme}}" }""");
        var editor = Render<PostEditOffcanvas>();
        await editor.InvokeAsync(() => editor.Instance.Show());
        // Finds a form control through its label's for attribute, so controls are looked up by the
        // text a user sees.
        AngleSharp.Dom.IElement Input(string label) => editor.Find("#" + editor.FindAll("label").First(l => l.TextContent == label).GetAttribute("for"));
        // Returns the value of the option with the given text, because a select's Change takes the
        // value and not the text.
        string Option(string label, string text) => Input(label).QuerySelectorAll("option").First(o => o.TextContent == text).GetAttribute("value")!;

        editor.WaitForAssertion(() => Assert.Contains("Acme", Input("Client").TextContent), TimeSpan.FromSeconds(10));
        await editor.InvokeAsync(() => Input("Client").Change(Option("Client", "Acme")));
        editor.WaitForAssertion(() => Assert.Contains("Portal", Input("Project").TextContent), TimeSpan.FromSeconds(10));
        await editor.InvokeAsync(() => Input("Project").Change(Option("Project", "Portal")));
        // Acme's users arrive after its projects, and Portal already stands in the list of all projects.
        editor.WaitForAssertion(() => Assert.False(Input("Assigned Client Users").HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        // Opening the multi-select renders the checkboxes for the client's users.
        await editor.InvokeAsync(() => Input("Assigned Client Users").Click());
        await editor.InvokeAsync(() => editor.FindAll("li label").Single(l => l.TextContent == "Ann Lee").QuerySelector("input")!.Change(true));
        // Switching to Globex after ticking Ann is the case under test: her selection must not
        // carry into the saved post.
        await editor.InvokeAsync(() => Input("Client").Change(Option("Client", "Globex")));
        editor.WaitForAssertion(() => Assert.Contains("Kiosk", Input("Project").TextContent), TimeSpan.FromSeconds(10));
        await editor.InvokeAsync(() => Input("Project").Change(Option("Project", "Kiosk")));
        await editor.InvokeAsync(() => Input("Post Title").Change("Launch date"));
        await editor.InvokeAsync(() => editor.Find("textarea").Change("Is 1 June fine?"));
        await editor.InvokeAsync(() => editor.Find("form#post-edit-form").SubmitAsync());

        // Waits until the submitted post reaches the store.
        editor.WaitForAssertion(() => Assert.Single(Store["ProjectPost"]), TimeSpan.FromSeconds(10));
        var post = Store["ProjectPost"].Single();
        // The saved post keeps the second client and its project.
        Assert.Equal((globex, kiosk), (post["clientId"]?.ToString(), post["projectId"]?.ToString()));
        // A missing assignedClientUserIds counts as an empty list, which also passes the check.
        Assert.DoesNotContain(ann, post["assignedClientUserIds"]?.AsArray().Select(x => x?.ToString()) ?? []);
    }

    private static IEnumerable<string> Errors(object model)
    {
        var results = new List<ValidationResult>();
        // Passing true validates every property's attributes, not just the Required ones.
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        return results.Select(r => r.ErrorMessage!);
    }

    [Fact]
    public void Post_and_reply_models_require_their_fields_and_the_filter_shows_internal_not_closed()
    {
        // Assert.Equal compares sequences, so the order of the messages matters here as well as
        // their text.
        Assert.Equal(["Title is required", "Body is required", "Client is required", "Project is required"], Errors(new ProjectPostEditModel()));
        // The title is formatted as "Post #", the number, " - " and the title.
        Assert.Equal("Post #3 - Budget", new ProjectPostEditModel { PostNumber = 3, Title = "Budget" }.TitleWithPostNumber);
        Assert.Equal(["Body is required"], Errors(new ProjectPostReplyEditModel()));
        var filter = new ProjectPostGridFilterModel();
        // A new filter shows internal posts and hides closed ones.
        Assert.Equal((true, false), (filter.ShowInternal, filter.ShowClosed));
    }
}
