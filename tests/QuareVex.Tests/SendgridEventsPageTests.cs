/*
 * Checks the page that lists outgoing SendGrid messages, and the comma-split test address lists in
 * SendgridSettings. Each page test creates users through UserService and resets their passwords,
 * which produces one message per address. Only then does it render the page and wait for the rows
 * to load. The helper methods then read the third column and click elements through the renderer's
 * dispatcher.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Sendgrid;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Config.Settings;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Models.Users;
using Xunit;

namespace QuareVex.Tests;

// What the mail routes would send is listed as SendGrid messages, newest first, each with its events.
public class SendgridEventsPageTests : ClientPageContext
{
    /// <summary>
    /// Assigned only by ResetPasswords, so Emails and Click may be used only after that call.
    /// </summary>
    private IRenderedComponent<SendgridEventsPage> _page;

    /// <summary>
    /// Renders the page only after every reset is done, so its first load already sees all the
    /// messages.
    /// </summary>
    private async Task ResetPasswords(params string[] emails)
    {
        var users = Services.GetRequiredService<UserService>();
        foreach (var email in emails)
        {
            // The Data of the Add result is the new user's id, which ResetPassword needs.
            var id = (await users.Add(new UserEditModel { FirstName = "Dev", LastName = email, Email = email, AccountType = AccountType.CompanyUser })).Data;
            await users.ResetPassword(id);
        }
        _page = Render<SendgridEventsPage>();
    }

    private List<string> Emails() => _page.FindAll("table tbody tr td:nth-child(3)").Select(c => c.TextContent.Trim()).ToList();

    /// <summary>
    /// Runs the click inside InvokeAsync, so the handler and the re-render happen on the renderer's
    /// dispatcher.
    /// </summary>
    private Task Click(Func<IElement> find) => _page.InvokeAsync(() => find().ClickAsync(new MouseEventArgs()));

    [Fact]
    public async Task Password_resets_list_newest_first_and_a_message_shows_its_events()
    {
        await ResetPasswords("dev1@acme.test", "dev2@acme.test");
        // dev1 is reset first, so dev2's message is newer and must be listed first. The wait
        // retries for up to 10 seconds while the list loads.
        _page.WaitForAssertion(() => Assert.Equal(["dev2@acme.test", "dev1@acme.test"], Emails()), TimeSpan.FromSeconds(10));
        Assert.Contains("Sample Admin", _page.Find("table tbody").TextContent);

        // Index 1 is the second row, which is dev1's older message.
        await Click(() => _page.FindAll("table tbody .bi-plus-square")[1]);
        // Expanding one message must show exactly one event row in its nested table.
        _page.WaitForAssertion(() => Assert.Contains("Processed", _page.FindAll("table table tbody tr").Single().TextContent), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Clear_empties_the_search_and_goes_back_to_page_one()
    {
        // 26 messages fill a 25-row first page and leave one for page 2. dev1 is the oldest, so it
        // is the one on page 2.
        await ResetPasswords(Enumerable.Range(1, 26).Select(i => $"dev{i}@acme.test").ToArray());
        _page.WaitForAssertion(() => Assert.Equal(25, Emails().Count), TimeSpan.FromSeconds(10));
        await _page.InvokeAsync(() => _page.Find("input[placeholder='Search...']").ChangeAsync(new ChangeEventArgs { Value = "acme" }));
        await Click(() => _page.FindAll(".pagination .page-link").Single(b => b.TextContent == "2"));
        _page.WaitForAssertion(() => Assert.Equal(["dev1@acme.test"], Emails()), TimeSpan.FromSeconds(10));

        await Click(() => _page.FindAll("button").Single(b => b.TextContent.Trim() == "Clear"));
        _page.WaitForAssertion(() => Assert.Equal(25, Emails().Count), TimeSpan.FromSeconds(10));
        // The value attribute may be missing when the search is empty, so null counts as "".
        Assert.Equal(("", "1"), (_page.Find("input[placeholder='Search...']").GetAttribute("value") ?? "", _page.Find(".pagination .active").TextContent));
    }

    [Fact]
    public void Testing_lists_split_on_commas_untrimmed_and_throw_when_unset()
    {
        var settings = new SendgridSettings { BCCForTesting = "a@x.test, b@x.test", Whitelist = "x.test,y.test" };
        // Split keeps whitespace, so the space after the comma stays on the second address.
        Assert.Equal(["a@x.test", " b@x.test"], settings.BCCForTestingList);
        Assert.Equal(["x.test", "y.test"], settings.WhitelistList);
        // A settings object with the lists left unset throws on reading either list property.
        Assert.Throws<NullReferenceException>(() => new SendgridSettings().BCCForTestingList);
        Assert.Throws<NullReferenceException>(() => new SendgridSettings().WhitelistList);
    }
}
