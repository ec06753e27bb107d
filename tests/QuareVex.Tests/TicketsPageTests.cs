/*
 * Exercises TicketEditOffcanvas in bUnit, with the hub connection switched on through the base
 * constructor. Each fact seeds clients, projects or tickets as raw JSON through Save and opens the
 * editor with AddEditAsync, passing null for a new ticket or an id to edit. It then drives the
 * editor's tabs and forms and reads the outcome from the markup or from Store. RenderEditor must
 * be used instead of a plain Render, because it first installs a dispatcher that lets the editor's
 * background loads render. Nested forms are submitted by invoking their EditForm's OnValidSubmit
 * directly. The facts cover saving and commenting, files and billables staying with their ticket,
 * required fields, and the status change a public comment causes.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Tickets;
using Xunit;

namespace QuareVex.Tests;

// The ticket editor, opened empty, saves a ticket through TicketService and lists a comment added to it.
public class TicketsPageTests : ClientPageContext
{
    /// <summary>
    /// One timeout is shared by every wait in these facts.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    // The editor connects to /tickethub once a ticket is open.
    public TicketsPageTests() : base(true)
    {
    }

    /// <summary>
    /// The editor loads its parts in Task.Run and renders from there, as the browser's single-threaded
    /// WebAssembly runtime allows; the test renderer's dispatcher is made to allow that too.
    /// </summary>
    private IRenderedComponent<TicketEditOffcanvas> RenderEditor()
    {
        // The wrapper is written into the renderer's Dispatcher backing field by reflection,
        // wrapping the dispatcher already there. This has to happen before Render so the editor is
        // rendered under the wrapper. If the field is not found, the ! dereference throws.
        Renderer.GetType().GetField("<Dispatcher>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(Renderer, new AnyThreadDispatcher(Renderer.Dispatcher));
        // CanOpenStories is set to true for every editor these facts render.
        return Render<TicketEditOffcanvas>(p => p.Add(x => x.CanOpenStories, true));
    }

    /// <summary>Renders asked for from a pool thread outside any context (the editor's Task.Run loads) go ahead there; the rest keeps to the renderer's context.</summary>
    private sealed class AnyThreadDispatcher(Dispatcher inner) : Dispatcher
    {
        /// <summary>
        /// The renderer asks CheckAccess before it renders. Answering true on a pool thread with no
        /// SynchronizationContext lets a Task.Run load render where it is, instead of failing the
        /// check. The InvokeAsync overloads below only forward, so queued work still runs on the
        /// inner dispatcher.
        /// </summary>
        public override bool CheckAccess() => inner.CheckAccess() || Thread.CurrentThread.IsThreadPoolThread && SynchronizationContext.Current == null;
        public override Task InvokeAsync(Action workItem) => inner.InvokeAsync(workItem);
        public override Task InvokeAsync(Func<Task> workItem) => inner.InvokeAsync(workItem);
        public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) => inner.InvokeAsync(workItem);
        public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem) => inner.InvokeAsync(workItem);
    }

    /// <summary>
    /// Finds the label whose trimmed text equals label exactly, then returns the first element
    /// matching selector under that label's parent. First throws when no label matches.
    /// </summary>
    private static IElement Labelled(IRenderedComponent<TicketEditOffcanvas> editor, string label, string selector) =>
        editor.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!.QuerySelector(selector)!;

    /// <summary>
    /// Picks an option by its visible text but sends its value attribute, because a select's change
    /// event carries the value.
    /// </summary>
    private static void Choose(IElement select, string text) =>
        select.Change(select.QuerySelectorAll("option").First(o => o.TextContent.Trim() == text).GetAttribute("value"));

    /// <summary>Adds a comment on the comments tab; the comment form sits inside the ticket form, so its submit is raised on the form itself.</summary>
    private static async Task AddComment(IRenderedComponent<TicketEditOffcanvas> editor, string text, bool isInternal)
    {
        // The tab is matched by prefix because its text carries a count, for example "Comments
        // (1)".
        await editor.InvokeAsync(() => editor.FindAll("button.nav-link").First(b => b.TextContent.StartsWith("Comments")).Click());
        // The textarea only exists once the Add Comment accordion is open, so the accordion is
        // clicked only when no textarea is shown yet.
        if (!editor.FindAll("textarea").Any())
            await editor.InvokeAsync(() => editor.FindAll("button.accordion-button").First(b => b.TextContent.Contains("Add Comment")).Click());
        await editor.InvokeAsync(() => editor.Find("textarea").Change(text));
        if (isInternal)
            await editor.InvokeAsync(() => Labelled(editor, "Internal Comment", "input").Change(true));
        // The comment's EditForm is told apart from the ticket's by its model type. Calling
        // OnValidSubmit with its EditContext runs the comment save directly, without going through
        // a submit event or validation.
        var form = editor.FindComponents<EditForm>().Single(f => f.Instance.Model is TicketCommentEditModel).Instance;
        await editor.InvokeAsync(() => form.OnValidSubmit.InvokeAsync(form.EditContext));
    }

    [Fact]
    public async Task A_ticket_saved_in_the_editor_lists_a_comment_added_to_it()
    {
        // Save takes a collection name and raw JSON and returns the new id, which links the
        // project to this client.
        var client = Save("Client", """{ "name": "Acme", "isActive": true }""");
        Save("Project", $$"""{ "name": "Portal", "clientId": "{{client}}", "isActive": true }""");
        var editor = RenderEditor();
        // A null argument opens an empty editor. The client list fills asynchronously, so the test
        // waits for the client option before filling the form.
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(null));
        editor.WaitForAssertion(() => Assert.Contains("Acme", Labelled(editor, "Client", "select").TextContent), Wait);

        Labelled(editor, "Name", "input").Change("Cannot log in");
        Choose(Labelled(editor, "Client", "select"), "Acme");
        // The project select stays disabled until a client is chosen, so the project is picked
        // only after that.
        editor.WaitForAssertion(() => Assert.False(Labelled(editor, "Project", "select").HasAttribute("disabled")), Wait);
        Choose(Labelled(editor, "Project", "select"), "Portal");
        Choose(Labelled(editor, "Type", "select"), "Bug");
        editor.Find("form#EditForm").Submit();
        // The first ticket saved gets number 1, which then appears in the editor title.
        editor.WaitForAssertion(() => Assert.Contains("Edit Ticket #1", editor.Markup), Wait);
        // The saved ticket is reloaded into a new form; the comment goes in once that is shown.
        editor.WaitForAssertion(() => Assert.Equal(1, editor.FindComponents<EditForm>().Select(f => f.Instance.EditContext?.Model).OfType<TicketEditModel>().Single().TicketNumber), Wait);

        // This is a public comment, since isInternal is false.
        await AddComment(editor, "Reproduced on Chrome", false);
        editor.WaitForAssertion(() => Assert.Contains("Comments (1)", editor.Markup), Wait);
        Assert.Contains("Reproduced on Chrome", editor.Markup);
    }

    /// <summary>
    /// Opens the Files tab and uploads a text file with the given name through the InputFile
    /// component. It returns only after the success message names the file, so the upload has
    /// finished before the caller moves on.
    /// </summary>
    private static async Task UploadFile(IRenderedComponent<TicketEditOffcanvas> editor, string name)
    {
        await editor.InvokeAsync(() => editor.FindAll("button.nav-link").First(b => b.TextContent.StartsWith("Files")).Click());
        editor.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Steps", name));
        editor.WaitForAssertion(() => Assert.Contains(name, editor.Find(".text-success").TextContent), Wait);
    }

    [Fact]
    public async Task A_file_uploaded_to_a_ticket_closed_unsaved_is_not_attached_to_the_next_ticket_saved()
    {
        // Two stored tickets, numbers 3 and 4, are opened in turn in the same editor instance.
        var first = Save("Ticket", """{ "name": "Slow reports", "ticketNumber": 3, "typeId": "t", "projectId": "p", "isActive": true }""");
        var second = Save("Ticket", """{ "name": "Broken link", "ticketNumber": 4, "typeId": "t", "projectId": "p", "isActive": true }""");
        // The message-box host is rendered so the confirmation raised by Cancel has somewhere to
        // appear. Its OK button is clicked inside WaitForAssertion, which retries until the button
        // exists.
        var box = Render<HxMessageBoxHost>();
        var editor = RenderEditor();
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(first));
        editor.WaitForAssertion(() => Assert.Contains("Edit Ticket #3", editor.Markup), Wait);
        await UploadFile(editor, "first.txt");
        // Cancel closes the first ticket without saving it, and the confirmation is accepted.
        await editor.InvokeAsync(() => editor.FindAll("button").First(b => b.TextContent.Trim() == "Cancel").Click());
        box.WaitForAssertion(() => box.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click(), Wait);

        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(second));
        editor.WaitForAssertion(() => Assert.Contains("Edit Ticket #4", editor.Markup), Wait);
        await UploadFile(editor, "second.txt");
        // Saving the second ticket must attach only the file uploaded while it was open.
        await editor.InvokeAsync(() => editor.Find("form#EditForm").Submit());

        // Lists the original file names stored for one ticket id.
        string[] Files(string ticket) => Store["TicketFile"].Where(f => (string)f["ticketId"] == ticket).Select(f => (string)f["originalFileName"]).ToArray();
        editor.WaitForAssertion(() => Assert.Contains("second.txt", Files(second)), Wait);
        Assert.Equal(["second.txt"], Files(second));
        // The first ticket, closed unsaved, still has no stored file after the second ticket is
        // saved.
        Assert.Empty(Files(first));
    }

    [Fact]
    public async Task A_billable_added_after_choosing_a_client_for_a_ticket_belongs_to_that_ticket()
    {
        // Only the first ticket has the client, so the editor moves from a ticket with a client to
        // one without.
        var client = Save("Client", """{ "name": "Acme", "isActive": true }""");
        var first = Save("Ticket", $$"""{ "name": "Slow reports", "ticketNumber": 3, "typeId": "t", "projectId": "p", "clientId": "{{client}}", "isActive": true }""");
        var second = Save("Ticket", """{ "name": "Broken link", "ticketNumber": 4, "typeId": "t", "projectId": "p", "isActive": true }""");
        var editor = RenderEditor();
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(first));
        editor.WaitForAssertion(() => Assert.Contains("Edit Ticket #3", editor.Markup), Wait);

        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(second));
        editor.WaitForAssertion(() => Assert.Contains("Edit Ticket #4", editor.Markup), Wait);
        editor.WaitForAssertion(() => Assert.Contains("Acme", Labelled(editor, "Client", "select").TextContent), Wait);
        // Choosing the client enables the Billables tab, which the next wait checks before
        // clicking it.
        await editor.InvokeAsync(() => Choose(Labelled(editor, "Client", "select"), "Acme"));
        editor.WaitForAssertion(() => Assert.False(editor.FindAll("button.nav-link").First(b => b.TextContent == "Billables").HasAttribute("disabled")), Wait);
        await editor.InvokeAsync(() => editor.FindAll("button.nav-link").First(b => b.TextContent == "Billables").Click());
        editor.WaitForAssertion(() => Assert.Single(editor.FindComponents<EditForm>(), f => f.Instance.Model is BillableEditModel), Wait);
        var form = editor.FindComponents<EditForm>().Single(f => f.Instance.Model is BillableEditModel).Instance;
        // Submits the billable form directly. The stored billable must carry the second ticket's
        // id, not that of the ticket opened earlier.
        await editor.InvokeAsync(() => form.OnValidSubmit.InvokeAsync(form.EditContext));

        editor.WaitForAssertion(() => Assert.Single(Store["Billable"]), Wait);
        Assert.Equal(second, (string)Store["Billable"].Single()["ticketId"]);
    }

    [Fact]
    public async Task The_editor_titles_the_ticket_requires_its_fields_and_acknowledges_a_new_ticket_on_a_customer_comment()
    {
        // An empty model yields three messages in this order, and the list is compared without
        // sorting.
        var results = new List<ValidationResult>();
        var empty = new TicketEditModel();
        Validator.TryValidateObject(empty, new ValidationContext(empty), results, true);
        Assert.Equal(["Name is required", "Type is required", "Project is required"], results.Select(r => r.ErrorMessage));

        // The ticket starts in the New status, which the status read after each comment is
        // compared against.
        var ticket = Save("Ticket", $$"""{ "name": "Slow reports", "ticketNumber": 3, "typeId": "t", "projectId": "p", "statusId": "{{TicketStatusIds.New}}", "isActive": true }""");
        var editor = RenderEditor();
        // Opening an empty ticket first and this one second checks both titles in one editor
        // instance.
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(null));
        editor.WaitForAssertion(() => Assert.Contains("New Ticket", editor.Markup), Wait);
        await editor.InvokeAsync(() => editor.Instance.AddEditAsync(ticket));
        editor.WaitForAssertion(() => Assert.Contains("Edit Ticket #3", editor.Markup), Wait);

        // Switches to the Details tab and returns the text of the option whose value equals the
        // select's value attribute.
        string Status()
        {
            editor.FindAll("button.nav-link").First(b => b.TextContent == "Details").Click();
            var select = Labelled(editor, "Status", "select");
            return select.QuerySelectorAll("option").First(o => o.GetAttribute("value") == select.GetAttribute("value")).TextContent;
        }
        // An internal comment leaves the status at New, while the following public comment moves
        // it to Acknowledged.
        await AddComment(editor, "Check auth logs", true);
        editor.WaitForAssertion(() => Assert.Contains("Comments (1)", editor.Markup), Wait);
        Assert.Equal("New", Status());
        await AddComment(editor, "Looking into it", false);
        editor.WaitForAssertion(() => Assert.Contains("Comments (2)", editor.Markup), Wait);
        Assert.Equal("Acknowledged", Status());
    }
}
