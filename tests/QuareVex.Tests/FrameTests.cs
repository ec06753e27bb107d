using Bunit;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client;
using QuareVex.Client.Components.Global;
using Xunit;

namespace QuareVex.Tests;

// The sidebar shows what it loaded even when its hubs cannot be reached (here no host listens at the hubs' address).
public class SidebarTests : ClientPageContext
{
    [Fact]
    public void Sidebar_ShowsItsLoadedDataWhenAHubIsUnreachable()
    {
        var sidebar = Render<Sidebar>();

        sidebar.WaitForAssertion(() =>
        {
            Assert.Contains("Create your first Sprint", sidebar.Markup);
            Assert.Contains("Sick Days: 0 / 0 used", sidebar.Markup);
        }, TimeSpan.FromSeconds(10));
    }
}

// The consent card shows until the visitor accepts the cookie policy, and stays away once accepted.
public class FrameTests : BunitContext
{
    public FrameTests() => Services.AddScoped<StateContainer>();

    [Fact]
    public void ConsentCookie_ShowsUntilAcceptedAndRecordsTheAcceptance()
    {
        JSInterop.Setup<bool>("GetCookiePolicyAccepted").SetResult(false);
        var accept = JSInterop.SetupVoid("SetCookiePolicyAccepted").SetVoidResult();

        var card = Render<ConsentCookie>();
        card.Find("button.accept-policy").Click();

        Assert.Single(accept.Invocations);
        Assert.Empty(card.Markup.Trim());
    }

    [Fact]
    public void ConsentCookie_StaysHiddenOnceAccepted()
    {
        JSInterop.Setup<bool>("GetCookiePolicyAccepted").SetResult(true);

        Assert.Empty(Render<ConsentCookie>().Markup.Trim());
    }
}
