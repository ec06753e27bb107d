/*
 * Renders the team drives page in the constructor and waits for the two top drives, so every test
 * starts from the same collapsed tree. Expand clicks the toggle before a node's label and waits
 * for a named child. Create clicks a folder label, fills the form that appears, and waits until
 * the tree collapses again. Results are read either through GoogleService, for a client linked to
 * the folder, or from the Store's GoogleDoc rows.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Google;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Google;
using QuareVex.Server;
using QuareVex.Shared.Constants.Google;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Google;
using Telerik.DataSource;
using Xunit;

namespace QuareVex.Tests;

// The team drives page walks the seeded drive tree level by level and creates a doc in the clicked folder.
public class TeamDrivesPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Shared by the helpers; xUnit builds a new instance for each test, so each test gets its own
    /// render.
    /// </summary>
    private readonly IRenderedComponent<TeamDrives> _page;

    public TeamDrivesPageTests()
    {
        _page = Render<TeamDrives>();
        _page.WaitForAssertion(() => Assert.Equal(["Clients", "Internal"], _page.FindAll("li > span").Select(s => s.TextContent)), Wait);
    }

    private void Expand(string node, string child)
    {
        // The toggle is the element just before the label span; Wait() blocks until the dispatched
        // click has run.
        _page.InvokeAsync(() => _page.FindAll("li > span").First(s => s.TextContent == node).PreviousElementSibling!.Click()).Wait();
        // "li li" matches only nested items, so the child must appear one level below a drive.
        _page.WaitForAssertion(() => Assert.Contains(child, _page.FindAll("li li > span").Select(s => s.TextContent)), Wait);
    }

    [Fact]
    public async Task A_drive_collapsed_and_expanded_again_lists_each_of_its_folders_once()
    {
        Expand("Clients", "Acme");
        // Each toggle is awaited until its expand handler (and so its fetch) has finished.
        Task Toggle() => _page.InvokeAsync(() => _page.FindAll("li > span").First(s => s.TextContent == "Clients").PreviousElementSibling!.ClickAsync(new MouseEventArgs()));
        await Toggle();
        // Once collapsed, no nested item remains.
        _page.WaitForAssertion(() => Assert.Empty(_page.FindAll("li li")), Wait);
        await Toggle();
        // Exactly one Acme after the second expand: the refetched folders must replace the earlier
        // ones rather than be added to them.
        _page.WaitForAssertion(() => Assert.Equal(["Acme"], _page.FindAll("li li > span").Select(s => s.TextContent)), Wait);
    }

    private void Create(string folder, string name, string type)
    {
        // Clicking the label, not its toggle, makes the folder the target and shows the create
        // form.
        _page.InvokeAsync(() => _page.FindAll("li > span").First(s => s.TextContent == folder).Click()).Wait();
        _page.WaitForElement("input", Wait).Change(name);
        _page.Find("select").Change(_page.FindAll("option").First(o => o.TextContent == type).GetAttribute("value"));
        _page.FindAll("button").First(b => b.TextContent == "Create").Click();
        // The tree collapses after a create; waiting for that tells the helper the create has
        // finished.
        _page.WaitForAssertion(() => Assert.Empty(_page.FindAll("li li")), Wait);
    }

    [Fact]
    public async Task A_doc_created_in_a_folder_is_listed_among_the_files_of_the_client_in_that_folder()
    {
        // No input exists until a folder is clicked.
        Assert.Empty(_page.FindAll("input"));
        Expand("Clients", "Acme");
        Expand("Acme", "Contracts");
        _page.InvokeAsync(() => _page.FindAll("li > span").First(s => s.TextContent == "Contracts").Click()).Wait();
        // The name box is prefilled with today's date as year, month and day, followed by " - ".
        Assert.Equal(DateTime.Now.ToString("yyyyMMdd - "), _page.WaitForElement("input", Wait).GetAttribute("value"));

        Create("Contracts", "Kickoff notes", "Google Doc");

        // The client points at folder-contracts, the folder clicked above, so the created doc is
        // expected among that client's files with the signed-in user as creator.
        var client = new ClientEditViewModel { Name = "Acme", GoogleDriveFolderId = "folder-contracts" };
        await Services.GetRequiredService<ClientService>().Create(client);
        var files = await Services.GetRequiredService<GoogleService>().GetClientGoogleDocGridViewModels(
            new GoogleFileGridFilterModel { ClientId = client.Id, DataSourceRequest = new DataSourceRequest { Page = 1, PageSize = 10 } });
        Assert.Equal(("Kickoff notes", "Sample Admin"), (files.CurrentPageData.Single().Name, files.CurrentPageData.Single().CreatedBy));
    }

    /// <summary>
    /// Each type's display text must be stored as the matching mime type on the new GoogleDoc row,
    /// together with the HR folder's id.
    /// </summary>
    [Theory]
    [InlineData("Google Doc", GoogleDriveMimeTypes.GoogleDoc)]
    [InlineData("Google Sheet", GoogleDriveMimeTypes.GoogleSheet)]
    [InlineData("Google Slides", GoogleDriveMimeTypes.GoogleSlides)]
    public void The_type_picked_is_the_drive_mime_type(string type, string mimeType)
    {
        Expand("Internal", "HR");
        Create("HR", "Handbook", type);

        _page.WaitForAssertion(() =>
        {
            var doc = Host.Services.GetRequiredService<Store>()["GoogleDoc"].Single();
            Assert.Equal(("folder-hr", mimeType), (doc["folderId"]?.ToString(), doc["mimeType"]?.ToString()));
        }, Wait);
    }
}
