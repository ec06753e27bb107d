/*
 * Drives the snippet offcanvas and the Share to Slack modal against the in-memory Store, and calls
 * ContentService directly. Form fields are found through their label's for attribute. Lists are
 * read as option texts, and each UI step is followed by a WaitForAssertion because loading and
 * saving are asynchronous. AddEditAsync and ShowAsync must be called through InvokeAsync before
 * the form exists.
 */
using System.Text.Json.Nodes;
using Bunit;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Components.Content;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Services.Api.Content;
using QuareVex.Server;
using QuareVex.Shared.Constants.Snippets;
using QuareVex.Shared.Models.Content;
using Xunit;

namespace QuareVex.Tests;

// The snippet editor saves a snippet of the statement's type, lists it when reopened and deletes it; Share to Slack needs a channel.
public class SnippetEditOffcanvasTests : ClientPageContext
{
    /// <summary>
    /// Shared timeout for every WaitForAssertion in this class.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Finds the label whose trimmed text equals the given one, then the element whose id is its
    /// for attribute. First throws when no label matches.
    /// </summary>
    private static AngleSharp.Dom.IElement Field(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string label) =>
        page.Find("#" + page.FindAll("label").First(l => l.TextContent.Trim() == label).GetAttribute("for"));

    /// <summary>
    /// Includes the two fixed entries that come before any saved snippet.
    /// </summary>
    private static List<string> Snippets(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page) =>
        Field(page, "Snippet").QuerySelectorAll("option").Select(o => o.TextContent).ToList();

    /// <summary>
    /// Returns the text of the option whose value equals the select's value attribute, or null when
    /// none matches.
    /// </summary>
    private static string? Selected(AngleSharp.Dom.IElement select) =>
        select.QuerySelectorAll("option").FirstOrDefault(o => o.GetAttribute("value") == select.GetAttribute("value"))?.TextContent;

    [Fact]
    public async Task A_saved_snippet_is_listed_on_reopening_and_deleted()
    {
        // The message box host has to be rendered too. Otherwise the Delete confirmation has
        // nowhere to appear and its OK button is never found.
        var box = Render<HxMessageBoxHost>();
        var editor = Render<SnippetEditOffcanvas>();
        // A null id opens the editor for a new snippet of the given type.
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(null, ContentSnippetTypeIds.SOW));
        editor.WaitForAssertion(() => Assert.Equal(["Select a snippet...", "Create new snippet..."], Snippets(editor)), Wait);

        Field(editor, "Name").Change("Payment Terms");
        editor.Find("textarea").Change("Net 30 days");
        editor.Find("#snippetForm").Submit();
        // Saving stores exactly one Snippet record, and its type id must be the one the editor was
        // opened with.
        editor.WaitForAssertion(() => Assert.Equal(ContentSnippetTypeIds.SOW, Store["Snippet"].Single()["contentSnippetTypeId"]!.ToString()), Wait);

        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(null, ContentSnippetTypeIds.SOW));
        editor.WaitForAssertion(() => Assert.Equal(["Select a snippet...", "Create new snippet...", "Payment Terms"], Snippets(editor)), Wait);
        // The option is chosen by its value, which is read from the option whose text is "Payment
        // Terms".
        Field(editor, "Snippet").Change(Field(editor, "Snippet").QuerySelectorAll("option").First(o => o.TextContent == "Payment Terms").GetAttribute("value"));
        editor.WaitForAssertion(() => Assert.Equal("Net 30 days", editor.Find("textarea").GetAttribute("value")), Wait);
        editor.FindAll("button").First(b => b.TextContent.Trim() == "Delete").Click();
        // The click sits inside WaitForAssertion, so it is retried until the confirmation box has
        // rendered.
        box.WaitForAssertion(() => box.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click(), Wait);

        editor.WaitForAssertion(() => Assert.Equal(["Select a snippet...", "Create new snippet..."], Snippets(editor)), Wait);
        Assert.Empty(Store["Snippet"]);
    }

    [Fact]
    public async Task Snippet_selectors_narrow_to_a_type_and_an_empty_type_lists_all()
    {
        var content = Services.GetRequiredService<ContentService>();
        await content.CreateSnippet(new SnippetEditModel { Name = "Payment Terms", ContentSnippetTypeId = ContentSnippetTypeIds.SOW });
        await content.CreateSnippet(new SnippetEditModel { Name = "Launch email", ContentSnippetTypeId = ContentSnippetTypeIds.Marketing });

        Assert.Equal(["Payment Terms"], (await content.GetSnippetSelectors(ContentSnippetTypeIds.SOW)).Select(s => s.Name));
        // With no type, every snippet is listed. "Launch email" comes before "Payment Terms"
        // although it was created second.
        Assert.Equal(["Launch email", "Payment Terms"], (await content.GetSnippetSelectors()).Select(s => s.Name));
        // The type names come in this fixed order, which is not alphabetical.
        Assert.Equal(["SOW", "Sprint Review", "Marketing", "Internal"], (await content.GetSnippetTypeSelectors()).Select(s => s.Name));
    }

    [Fact]
    public async Task Choosing_a_type_lists_its_snippets_and_the_empty_snippet_starts_a_new_one()
    {
        var content = Services.GetRequiredService<ContentService>();
        await content.CreateSnippet(new SnippetEditModel { Name = "Payment Terms", Content = "Net 30 days", ContentSnippetTypeId = ContentSnippetTypeIds.SOW });
        await content.CreateSnippet(new SnippetEditModel { Name = "Launch email", ContentSnippetTypeId = ContentSnippetTypeIds.Marketing });
        var editor = Render<SnippetEditOffcanvas>();
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(null, ContentSnippetTypeIds.SOW));
        editor.WaitForAssertion(() => Assert.Equal(["Select a snippet...", "Create new snippet...", "Payment Terms"], Snippets(editor)), Wait);

        // Changing Type reloads the Snippet list with that type's snippets only.
        await editor.InvokeAsync(() => Field(editor, "Type").Change(Field(editor, "Type").QuerySelectorAll("option").First(o => o.TextContent == "Marketing").GetAttribute("value")));
        editor.WaitForAssertion(() => Assert.Equal(["Select a snippet...", "Create new snippet...", "Launch email"], Snippets(editor)), Wait);

        await editor.InvokeAsync(() => Field(editor, "Type").Change(Field(editor, "Type").QuerySelectorAll("option").First(o => o.TextContent == "SOW").GetAttribute("value")));
        editor.WaitForAssertion(() => Assert.Equal(["Select a snippet...", "Create new snippet...", "Payment Terms"], Snippets(editor)), Wait);
        await editor.InvokeAsync(() => Field(editor, "Snippet").Change(Field(editor, "Snippet").QuerySelectorAll("option").First(o => o.TextContent == "Payment Terms").GetAttribute("value")));
        editor.WaitForAssertion(() => Assert.Equal("Net 30 days", editor.Find("textarea").GetAttribute("value")), Wait);
        // The empty value starts a new snippet. Name is cleared, but Type stays at the type chosen
        // last.
        await editor.InvokeAsync(() => Field(editor, "Snippet").Change(""));
        editor.WaitForAssertion(() =>
        {
            Assert.Equal("", Field(editor, "Name").GetAttribute("value") ?? "");
            Assert.Equal("SOW", Selected(Field(editor, "Type")));
        }, Wait);
    }

    [Fact]
    public async Task Share_to_slack_needs_a_channel_and_preselects_the_projects()
    {
        // The project starts with no Slack channel.
        var project = Store.Save("Project", new JsonObject { ["name"] = "Apollo" }, null, null);
        var modal = Render<ShareToSlackModal>();

        await modal.InvokeAsync(() => modal.Instance.ShowAsync("Login page", "http://localhost/storyboard/s1", Store.Id(project)));
        modal.WaitForAssertion(() => Assert.Contains("general", Field(modal, "Slack Channel").TextContent), Wait);
        modal.Find("#messageForm").Submit();
        // Submitting without a channel shows the required-field message and must store no
        // SlackMessage.
        modal.WaitForAssertion(() => Assert.Contains("The SlackChannel field is required.", modal.Markup), Wait);
        Assert.Empty(Store["SlackMessage"]);

        // The channel is set on the object that Save returned. The next ShowAsync must then
        // preselect it.
        project["slackChannelName"] = "dev-team";
        await modal.InvokeAsync(() => modal.Instance.ShowAsync("Login page", "http://localhost/storyboard/s1", Store.Id(project)));
        modal.WaitForAssertion(() => Assert.Equal("dev-team", Selected(Field(modal, "Slack Channel"))), Wait);
    }
}
