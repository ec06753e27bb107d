// Stand-in for the QuareVex server (host): the ticket routes the convention does not answer: numbered creates, tickets read with their names, the grid with story and comment counts, read, starred and shelved changes, and the unread count sent on /tickethub when tickets change.
using System.Text.Json.Nodes;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Constants.UserNotifications;

namespace QuareVex.Server;

public static partial class Api
{
    /// <summary>A new ticket takes the next ticket number; the answer is the ticket as the editor reads it.</summary>
    private static IResult SaveTicket(Req r)
    {
        var posted = r.Body!.AsObject();
        var created = Str(posted["id"]) == null;
        if (created)
            posted["ticketNumber"] = NextTicketNumber(r);
        var ticket = r.Store.Save("Ticket", posted, r.UserId, r.TenantId);
        if (created)
            Notify(r, ticket, ActionTypes.Tickets);
        return TicketsChanged(r, Results.Json(View(r.Store, "Ticket", ticket, null)));
    }

    private static long NextTicketNumber(Req r) => r.Store["Ticket"].Select(t => (long?)t["ticketNumber"] ?? 0).DefaultIfEmpty().Max() + 1;

    /// <summary>The ticket rows with the number of their stories and comments.</summary>
    private static IResult TicketGrid(Req r)
    {
        foreach (var ticket in r.Store["Ticket"])
        {
            ticket["storyCount"] = StoriesOf(r, "ticketId", Store.Id(ticket)).Count();
            ticket["commentCount"] = r.Store["TicketComment"].Count(c => Str(c["ticketId"]) == Store.Id(ticket));
        }
        return Convention(r);
    }

    /// <summary>Shelving keeps the status to return to when the ticket is unshelved.</summary>
    private static IResult ShelveTicket(Req r, bool shelve)
    {
        if (r.Store.Find("Ticket", r.Id) is not { } ticket)
            return Results.NotFound();
        if (shelve)
            ticket["unshelveStatus"] = ticket["statusId"]?.DeepClone();
        ticket["statusId"] = shelve ? TicketStatusIds.Shelved : Str(ticket["unshelveStatus"]) ?? TicketStatusIds.New;
        ticket["shelveDateUtc"] = shelve ? DateTime.UtcNow : null;
        return TicketsChanged(r, Results.Ok());
    }

    /// <summary>The tenant's company users see the number of new tickets.</summary>
    private static IResult TicketsChanged(Req r, IResult result)
    {
        var unread = r.Store["Ticket"].Count(t => Str(t["statusId"] ?? t["ticketStatusId"]) == TicketStatusIds.New);
        Send(r, "/tickethub", "CompanyUnreadTicketCount", unread);
        return result;
    }
}
