using Bunit;
using ClientsIndex = QuareVex.Client.Pages.Clients.Index;
using Xunit;

namespace QuareVex.Tests;

// J3: the clients page creates a client through its editor and then lists it in its grid.
public class ClientsPageTests : ClientPageContext
{
    [Fact]
    public void Creating_a_client_lists_it_in_the_grid()
    {
        var page = Render<ClientsIndex>();
        page.WaitForAssertion(() => Assert.Contains("No records available", page.Markup), TimeSpan.FromSeconds(10));

        page.FindAll("button").First(b => b.TextContent.Contains("New Client")).Click();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".offcanvas.show input")), TimeSpan.FromSeconds(10));
        page.Find(".offcanvas.show input").Change("Acme");
        page.FindAll(".offcanvas.show button").Last(b => b.TextContent.Trim() == "Save").Click();

        page.WaitForAssertion(() => Assert.Contains("Acme", page.Find("table tbody").TextContent), TimeSpan.FromSeconds(10));
    }
}
