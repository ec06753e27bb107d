// Stand-in for the QuareVex server (host): the customer portal's ticket, statement-of-work and sprint review routes (api/customer/…) and the client's invoices. They read what the company pages write, for the signed-in customer user's client only; company ticket comments reach the client's open ticket pages through /tickethub.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Constants.UserNotifications;
using QuareVex.Shared.Models.Quickbooks;
using QuareVex.Shared.Models.Tickets;

namespace QuareVex.Server;

public static partial class Api
{
    // Routes under api/customer/ answered otherwise than the company route of the same key; the others fall through to it.
    private static readonly Dictionary<string, Func<Req, IResult>> CustomerRoutes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Ticket/GetCustomerTicketDetailsModel"] = CustomerTicketDetails,
        ["Ticket/GetCustomerTicketQuickViewModel"] = CustomerTicketDetails,
        ["Ticket/GetTicketEditModelByTicketId"] = r => Found(ClientTicket(r, r.Id)),
        ["Ticket/CreateFromEditModel"] = SaveCustomerTicket,
        ["Ticket/UpdateFromEditModel"] = SaveCustomerTicket,
        ["Ticket/MarkTicketAsRead"] = r => ClientTicket(r, r.Id) is { } ticket ? Results.Ok() : Results.NotFound(),
        ["Ticket/GetTicketComments"] = r => ClientTicket(r, r.Id) is { } ticket
            ? Results.Json(r.Store["TicketComment"].Where(c => Str(c["ticketId"]) == r.Id && !IsTrue(c["isInternal"])).Select(c => TicketCommentView(r.Store, c)).ToList())
            : Results.NotFound(),
        ["Ticket/GetTicketCommentById"] = r => ClientTicketRecord(r, "TicketComment", r.Id) is { } comment ? Results.Json(TicketCommentView(r.Store, comment)) : Results.NotFound(),
        ["Ticket/CreateTicketComment"] = SaveCustomerTicketComment,
        ["Ticket/UpdateTicketComment"] = SaveCustomerTicketComment,
        ["Ticket/DeleteTicketComment"] = r => OwnTicketRecord(r, "TicketComment") is { } comment ? Found(r.Store.Remove("TicketComment", Store.Id(comment))) : Results.NotFound(),
        ["Ticket/CreateTicketFile"] = r => ClientTicket(r, Str(r.Body?["ticketId"])) is { } ticket ? Results.Json(r.Store.Save("TicketFile", r.Body!.AsObject(), r.UserId, r.TenantId)) : Results.NotFound(),
        ["Ticket/GetCustomerTicketFileViewModels"] = r => ClientTicket(r, r.Id) is { } ticket
            ? Results.Json(r.Store["TicketFile"].Where(f => Str(f["ticketId"]) == r.Id).Select(f => TicketFileView(r.Store, f)).ToList())
            : Results.NotFound(),
        ["Ticket/GetTicketFile"] = r => Found(ClientTicketRecord(r, "TicketFile", r.Id)),
        ["Ticket/DeleteTicketFile"] = r => OwnTicketRecord(r, "TicketFile") is { } file ? Found(r.Store.Remove("TicketFile", Store.Id(file))) : Results.NotFound(),
        ["Sow/GetClientSowGridModels"] = r => ClientOf(r) is { } clientId ? SowGrid(WithClient(r, clientId) with { Action = "GetSowGridModels" }) : Results.NotFound(),
        ["Sow/GetSowEditModel"] = r => Found(ClientRecord(r, "Sow", r.Id)),
        ["Sow/CreateSowByteArray"] = r => ClientRecord(r, "Sow", r.Id) is { } sow ? SowPdf(r) : Results.NotFound(),
        ["Sow/AddSowSignature"] = r =>
        {
            if (ClientRecord(r, "Sow", Str(r.Body?["sowId"])) is null)
                return Results.NotFound();
            r.Body!["isClientSignature"] = true;
            return AddSowSignature(r);
        },
        ["SprintReview/GetClientSprintReviewGridModels"] = r => ClientOf(r) is { } clientId ? SprintReviewGrid(WithClient(r, clientId)) : Results.NotFound(),
        ["SprintReview/CreateSprintReviewByteArray"] = r => ClientRecord(r, "SprintReview", Str(r.Body?["sprintReviewId"])) is { } review
            ? SprintReviewPdf(r with { Body = new JsonArray(r.Body!.DeepClone()) })
            : Results.NotFound(),
    };

    private static bool IsCustomer(Req r) => r.Http.Request.Path.StartsWithSegments("/api/customer", StringComparison.OrdinalIgnoreCase);

    /// <summary>The signed-in user's client (customer users belong to one).</summary>
    private static string? ClientOf(Req r) => Str(r.Store.Find("User", r.UserId)?["clientId"]);

    /// <summary>A record's client: its own, else its project's.</summary>
    private static string? ClientOfRecord(Store store, JsonObject record) => Str(record["clientId"]) ?? Str(store.Find("Project", Str(record["projectId"]))?["clientId"]);

    private static JsonObject? ClientRecord(Req r, string collection, string? id) =>
        r.Store.Find(collection, id) is { } record && ClientOf(r) is { } clientId && ClientOfRecord(r.Store, record) == clientId ? record : null;

    private static JsonObject? ClientTicket(Req r, string? id) => ClientRecord(r, "Ticket", id);

    /// <summary>A comment or file of a ticket of the user's client.</summary>
    private static JsonObject? ClientTicketRecord(Req r, string collection, string? id) =>
        r.Store.Find(collection, id) is { } record && ClientTicket(r, Str(record["ticketId"])) != null ? record : null;

    /// <summary>A comment or file the user added, of a ticket of the user's client (the id posted).</summary>
    private static JsonObject? OwnTicketRecord(Req r, string collection) =>
        ClientTicketRecord(r, collection, r.Id) is { } record && Str(record["createdById"]) == r.UserId ? record : null;

    /// <summary>The posted filter narrowed to the client; empty ids in its lists are dropped.</summary>
    private static Req WithClient(Req r, string clientId)
    {
        var filter = r.Body!.AsObject();
        filter["clientId"] = clientId;
        foreach (var (key, value) in filter.ToList())
            if (value is JsonArray list)
                filter[key] = new JsonArray(list.Where(id => Str(id) != null).Select(id => id!.DeepClone()).ToArray());
        return r;
    }

    private static IResult CustomerTicketDetails(Req r)
    {
        if (ClientTicket(r, r.Id) is not { } ticket)
            return Results.NotFound();
        return Results.Json(new JsonObject
        {
            ["ticketId"] = Store.Id(ticket), ["ticketNumber"] = ticket["ticketNumber"]?.DeepClone(), ["name"] = ticket["name"]?.DeepClone(),
            ["description"] = ticket["description"]?.DeepClone(), ["projectName"] = NameIn(r, "Project", ticket["projectId"]),
            ["status"] = NameIn(r, "TicketStatus", ticket["statusId"] ?? ticket["ticketStatusId"]), ["type"] = NameIn(r, "TicketType", ticket["typeId"]),
            ["assignedTo"] = NameIn(r, "User", ticket["assignedToId"]), ["createdBy"] = NameIn(r, "User", ticket["createdById"]), ["createdDate"] = ticket["dateCreatedUtc"]?.DeepClone()
        });
    }

    /// <summary>A customer's ticket is of its client; a new one gets the next number and the New status.</summary>
    private static IResult SaveCustomerTicket(Req r)
    {
        var posted = r.Body!.AsObject();
        if (Str(posted["id"]) is { } id && ClientTicket(r, id) == null)
            return Results.NotFound();
        posted["clientId"] = ClientOf(r);
        var created = Str(posted["id"]) == null;
        if (created)
        {
            posted["ticketNumber"] = NextTicketNumber(r);
            posted["statusId"] ??= TicketStatusIds.New;
        }
        var ticket = r.Store.Save("Ticket", posted, r.UserId, r.TenantId);
        if (created)
            Notify(r, ticket, ActionTypes.Tickets);
        return Results.Json(ticket);
    }

    private static IResult SaveCustomerTicketComment(Req r)
    {
        var posted = r.Body!.AsObject();
        if (ClientTicket(r, Str(posted["ticketId"])) == null || Str(posted["id"]) is { } id && OwnTicketRecord(r with { PathId = id }, "TicketComment") == null)
            return Results.NotFound();
        posted["isInternal"] = false;
        return Results.Json(r.Store.Save("TicketComment", posted, r.UserId, r.TenantId));
    }

    private static JsonObject TicketCommentView(Store store, JsonObject comment)
    {
        var view = (JsonObject)comment.DeepClone();
        view["createdByUserId"] ??= comment["createdById"]?.DeepClone();
        view["createdBy"] ??= store.NameOf("User", Str(view["createdByUserId"]));
        view["createdOn"] ??= comment["dateCreatedUtc"]?.DeepClone();
        return view;
    }

    private static JsonObject TicketFileView(Store store, JsonObject file)
    {
        var view = (JsonObject)file.DeepClone();
        Copy(view, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"));
        view["addedByName"] = store.NameOf("User", Str(file["createdById"]));
        return view;
    }

    /// <summary>A company ticket comment that is not internal also goes to the ticket client's pages on /tickethub.</summary>
    private static IResult CompanyTicketComment(Req r)
    {
        var result = Convention(r);
        if (r.Store["TicketComment"].LastOrDefault() is { } comment
            && !IsTrue(comment["isInternal"]) && r.Store.Find("Ticket", Str(comment["ticketId"])) is { } ticket)
            _ = r.Http.RequestServices.GetRequiredService<IHubContext<RelayHub>>().Clients.Group($"/tickethub:{ClientOfRecord(r.Store, ticket)}")
                .SendAsync("NewTicketCommentForClient", TicketCommentView(r.Store, comment).Deserialize<TicketCommentViewModel>(Store.Json));
        return result;
    }

    /// <summary>The invoices of the user's client matching the search; paid ones only when ShowPaid.</summary>
    private static IResult ClientInvoices(Req r)
    {
        var filter = r.Body!.AsObject();
        var invoices = r.Store["QuickbooksInvoice"].Where(i => ClientOf(r) is { } clientId && Str(i["clientId"]) == clientId && (IsTrue(filter["showPaid"]) || ((decimal?)i["balance"] ?? 0) != 0));
        return Results.Json(Filter(invoices, filter.Where(f => f.Key is "searchText")).Select(i => i.Deserialize<QuickbooksInvoicesGridViewModel>(Store.Json)).ToList());
    }
}
