using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Projects;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Server;
using QuareVex.Shared.Models.Projects;
using Xunit;

namespace QuareVex.Tests;

// J5: a project discussion post gets replies on its details page.
public class ProjectPostsTests : ClientPageContext
{
    // The page's hub connection needs a listening host: a second one on a free local port.
    private readonly WebApplicationFactory<Program> _hubHost = new();

    public ProjectPostsTests()
    {
        _hubHost.UseKestrel(0);
        _hubHost.StartServer();
        var address = _hubHost.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        Services.AddSingleton<NavigationManager>(new HubNavigation(address + "/"));
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
            _hubHost.Dispose();
    }

    private sealed class HubNavigation : NavigationManager
    {
        public HubNavigation(string baseUri) => Initialize(baseUri, baseUri);
    }

    [Fact]
    public async Task A_reply_saved_in_the_reply_editor_shows_under_the_post()
    {
        var projects = Services.GetRequiredService<ProjectService>();
        await projects.CreateProjectPost(new ProjectPostEditModel { Title = "Launch date", Body = "Is 1 June fine?", ClientId = "c1", ProjectId = "p1" });
        var post = (await projects.GetProjectPosts(new ProjectPostGridFilterModel())).CurrentPageData.Single();

        var page = Render<PostDetails>(p => p.Add(x => x.PostId, post.Id));
        page.WaitForAssertion(() => Assert.Contains("Replies (0)", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Add Reply").ClickAsync(new MouseEventArgs()));
        page.WaitForAssertion(() => page.Find(".offcanvas.show textarea"), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => page.Find(".offcanvas.show textarea").ChangeAsync(new ChangeEventArgs { Value = "Yes, 1 June works" }));
        await page.InvokeAsync(() => page.Find("form#post-edit-form").SubmitAsync());

        page.WaitForAssertion(() => Assert.Contains("Replies (1)", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Yes, 1 June works", page.Markup);
    }

    private static IEnumerable<string> Errors(object model)
    {
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        return results.Select(r => r.ErrorMessage!);
    }

    [Fact]
    public void Post_and_reply_models_require_their_fields_and_the_filter_shows_internal_not_closed()
    {
        Assert.Equal(["Title is required", "Body is required", "Client is required", "Project is required"], Errors(new ProjectPostEditModel()));
        Assert.Equal("Post #3 - Budget", new ProjectPostEditModel { PostNumber = 3, Title = "Budget" }.TitleWithPostNumber);
        Assert.Equal(["Body is required"], Errors(new ProjectPostReplyEditModel()));
        var filter = new ProjectPostGridFilterModel();
        Assert.Equal((true, false), (filter.ShowInternal, filter.ShowClosed));
    }
}
