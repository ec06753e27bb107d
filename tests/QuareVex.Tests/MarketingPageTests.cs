/*
 * Drives the email campaign editor over templates posted through the marketing API. CreateCampaign
 * posts a template with the given fields, and RenderEditor opens the editor on the result and
 * waits for the UNSENT badge that shows it has loaded. HxMessageBoxHost is rendered first in each
 * page test so the editor's message boxes have a host to appear in.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using Bunit;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Marketing;
using QuareVex.Shared.Models.Marketing;
using QuareVex.Shared.Models.WebContacts;
using Xunit;

namespace QuareVex.Tests;

// The email campaign editor adds recipients from the stored web contacts and sends the campaign.
public class MarketingPageTests : ClientPageContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private async Task<string> CreateCampaign(params EmailTemplateFieldEditModel[] fields)
    {
        var response = await Services.GetRequiredService<HttpClient>().PostAsJsonAsync("api/Marketing/CreateEmailTemplate",
            new EmailTemplateEditModel { Name = "Spring Newsletter", Fields = fields.ToList() });
        // The raw response body is passed on unparsed as the template id.
        return await response.Content.ReadAsStringAsync();
    }

    private IRenderedComponent<EditEmailCampaign> RenderEditor(string id)
    {
        var page = Render<EditEmailCampaign>(p => p.Add(x => x.TemplateId, id));
        // The badge only appears once the template has loaded, so later clicks act on a ready
        // editor.
        page.WaitForAssertion(() => Assert.Contains("UNSENT", page.Markup), Wait);
        return page;
    }

    [Fact]
    public async Task Adding_all_web_contacts_and_sending_marks_the_campaign_sent()
    {
        var http = Services.GetRequiredService<HttpClient>();
        foreach (var name in new[] { "Lena", "Sam" })
            await http.PostAsJsonAsync("api/Marketing/CreateWebContact", new WebContactEditModel { FirstName = name, Email = name + "@example.com" });
        var box = Render<HxMessageBoxHost>();
        var page = RenderEditor(await CreateCampaign());

        // The two contacts posted above become the recipients.
        page.FindAll("button.dropdown-item").First(b => b.TextContent.Contains("Add All Web Contacts")).Click();
        page.WaitForAssertion(() => Assert.Contains("2 Recipients", page.Markup), Wait);
        page.FindAll("button").First(b => b.TextContent.Contains("Send Email Campaign")).Click();
        // Confirms the send in the message box; the assertion is retried until the OK button
        // exists.
        box.WaitForAssertion(() => box.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click(), Wait);

        page.WaitForAssertion(() => Assert.DoesNotContain("UNSENT", page.Markup), Wait);
        // The sent date is compared in UTC short-date format.
        Assert.Contains("SENT " + DateTime.UtcNow.ToString("d"), page.Markup);
    }

    [Fact]
    public async Task Sending_a_test_lists_the_required_fields_left_empty()
    {
        var box = Render<HxMessageBoxHost>();
        var page = RenderEditor(await CreateCampaign(
            new EmailTemplateFieldEditModel { Id = "f1", FieldType = "Text", RazorPropertyName = "Headline", Required = true },
            new EmailTemplateFieldEditModel { Id = "f2", FieldType = "Text", RazorPropertyName = "Footer", Required = true, RazorPropertyValue = "Bye" },
            new EmailTemplateFieldEditModel { Id = "f3", FieldType = "Text", RazorPropertyName = "Note" }));

        page.FindAll("button").First(b => b.TextContent.Contains("Send Test Email")).Click();

        box.WaitForAssertion(() => Assert.Contains("Validation Errors", box.Markup), Wait);
        // Footer is required but has a value, and Note is not required, so only Headline is
        // listed.
        Assert.Equal(["Headline is required"], page.FindAll(".alert p").Select(p => p.TextContent));
    }

    [Fact]
    public void A_web_contact_needs_names_email_phone_and_message()
    {
        var contact = new WebContactEditModel();
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(contact, new ValidationContext(contact), results, true);
        // The messages are compared in the order the validator reports them.
        Assert.Equal(["First Name is required", "Last Name is required", "Email is required", "Phone is required", "Message is required"],
            results.Select(r => r.ErrorMessage));
    }
}
