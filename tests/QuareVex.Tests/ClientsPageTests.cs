/*
 * Tests the clients page and its editing panel through their markup. The first test drives the
 * whole page from an empty grid to a saved client. The second opens the panel twice, on two stored
 * clients, to check that an uploaded file belongs only to the client it was uploaded for. It reads
 * the result back from the ClientFile records.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Pages.Clients;
using ClientsIndex = QuareVex.Client.Pages.Clients.Index;
using Xunit;

namespace QuareVex.Tests;

// The clients page creates a client through its editor and then lists it in its grid.
public class ClientsPageTests : ClientPageContext
{
    [Fact]
    public void Creating_a_client_lists_it_in_the_grid()
    {
        var page = Render<ClientsIndex>();
        // Waits for the grid's empty message, so the first load is done before the panel opens.
        page.WaitForAssertion(() => Assert.Contains("No records available", page.Markup), TimeSpan.FromSeconds(10));

        page.FindAll("button").First(b => b.TextContent.Contains("New Client")).Click();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".offcanvas.show input")), TimeSpan.FromSeconds(10));
        // The panel's first input takes the client's name.
        page.Find(".offcanvas.show input").Change("Acme");
        page.FindAll(".offcanvas.show button").Last(b => b.TextContent.Trim() == "Save").Click();

        page.WaitForAssertion(() => Assert.Contains("Acme", page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_file_uploaded_to_a_client_closed_unsaved_is_not_attached_to_the_next_client_saved()
    {
        var acme = Save("Client", """{ "name": "Acme", "isActive": true }""");
        var globex = Save("Client", """{ "name": "Globex", "isActive": true }""");
        var editor = Render<ClientEditOffcanvas>();
        async Task OpenAndUpload(string client, string file)
        {
            await editor.InvokeAsync(() => editor.Instance.AddEditAsync(client));
            // The Files tab stays disabled until the client has loaded, so the upload waits for
            // it.
            editor.WaitForAssertion(() => Assert.False(editor.FindAll("button.nav-link").First(b => b.TextContent == "Files").HasAttribute("disabled")), TimeSpan.FromSeconds(10));
            await editor.InvokeAsync(() => editor.FindAll("button.nav-link").First(b => b.TextContent == "Files").Click());
            editor.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Terms", file));
            editor.WaitForAssertion(() => Assert.Contains(file, editor.Find(".text-success").TextContent), TimeSpan.FromSeconds(10));
        }

        await OpenAndUpload(acme, "acme.txt");
        // Closing without saving must discard the first client's upload.
        await editor.InvokeAsync(() => editor.FindAll("button").First(b => b.TextContent.Trim() == "Close").Click());
        await OpenAndUpload(globex, "globex.txt");
        await editor.InvokeAsync(() => editor.FindAll("button").Last(b => b.TextContent.Trim() == "Save").Click());

        // Original file names of one client's stored ClientFile records.
        string[] Files(string client) => Store["ClientFile"].Where(f => (string)f["clientId"] == client).Select(f => (string)f["originalFileName"]).ToArray();
        editor.WaitForAssertion(() => Assert.Contains("globex.txt", Files(globex)), TimeSpan.FromSeconds(10));
        // After waiting for the save, checks that exactly one file is attached to the second
        // client and none to the first.
        Assert.Equal(["globex.txt"], Files(globex));
        Assert.Empty(Files(acme));
    }
}
