/*
 * Supplies the cell renderers for the ticket editor's grids. The stories, billables and history
 * grids create one of these objects per cell, store the row item in its public object field and
 * return Render. Each Render casts that object with as and reads it through null-conditionals. A
 * row of another type, or a null row, therefore renders an empty cell instead of throwing.
 */
using Microsoft.AspNetCore.Components;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Tickets;

namespace QuareVex.Client.Pages.Tickets;

// The column templates of the ticket editor's grids: each renders one cell of its row.
internal class StoryNameColumnTemplate
{
    public object storyNameColumnContext;

    public RenderFragment Render => cell => cell.AddContent(0, (storyNameColumnContext as ProjectPowerTableGridViewModel)?.StoryName);
}

internal class StatusColumnTemplate
{
    public object statusColumnContext;

    public RenderFragment Render => cell =>
    {
        cell.OpenElement(0, "span");
        cell.AddAttribute(1, "class", "badge rounded-pill text-bg-secondary w-100");
        cell.AddContent(2, (statusColumnContext as ProjectPowerTableGridViewModel)?.StatusName);
        cell.CloseElement();
    };
}

internal class BillableMemoTemplate
{
    public object billableContext;

    public RenderFragment Render => cell =>
    {
        var billable = billableContext as BillableViewModel;
        cell.OpenElement(0, "div");
        cell.AddContent(1, billable?.Name);
        cell.CloseElement();
        cell.OpenElement(2, "div");
        cell.AddAttribute(3, "class", "small text-muted");
        cell.AddContent(4, billable?.Description);
        cell.CloseElement();
    };
}

internal class BillableTotalTemplate
{
    public object billableContext;

    /// <summary>
    /// ToString("C") formats with the current culture's currency symbol and decimals. A null Total
    /// short-circuits to null, so the cell stays blank rather than showing a zero amount.
    /// </summary>
    public RenderFragment Render => cell => cell.AddContent(0, (billableContext as BillableViewModel)?.Total?.ToString("C"));
}

internal class LogColumnTemplate
{
    public object logContext;

    public RenderFragment Render => cell =>
    {
        var log = logContext as TicketLogViewModel;
        cell.OpenElement(0, "div");
        cell.AddContent(1, log?.Message);
        cell.CloseElement();
        cell.OpenElement(2, "div");
        cell.AddAttribute(3, "class", "small text-muted");
        // The line shows the author, then the local time as month/day/year with a 12-hour clock
        // and AM/PM. If log is null, both parts short-circuit to null and only the separating
        // space is rendered.
        cell.AddContent(4, $"{log?.CreatedByName} {log?.DateCreatedUtc.ToLocalTime():MM/dd/yyyy h:mm tt}");
        cell.CloseElement();
    };
}
