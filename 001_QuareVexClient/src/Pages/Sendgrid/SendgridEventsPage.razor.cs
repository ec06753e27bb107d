/*
 * Shows SendGrid events in a Telerik grid whose rows are fetched on demand. The grid calls
 * ReadItems with its own paging and sort request, which is merged with the page's search text and
 * sent through SendgridService. OnStateInit sets newest-first as the starting sort. Setting
 * SearchText or calling ClearFilter sends the grid back to page 1 and rebinds it, which runs
 * ReadItems again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using Telerik.DataSource;
using System;
using QuareVex.Client.Layouts;
using QuareVex.Client.Components.Generic;
using System.Web;
using Telerik.DataSource.Extensions.ExpressionBuilder;
using Havit.Blazor.Components.Web.Bootstrap;
using Telerik.Blazor;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.SendGridEvents;
using QuareVex.Shared.Models.Sendgrid;
using QuareVex.Client.Services.Api.Sendgrid;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Pages.Sendgrid;

[Route("/sendgridevents")]
[Layout(typeof(MainLayout))]
public partial class SendgridEventsPage : ComponentBase
{
    private SendgridEventsGridFilterModel Filter { get; set; } = new SendgridEventsGridFilterModel();
    private bool _initialLoad = true;
    /// <summary>
    /// Must be bound before OnFilter runs, because OnFilter dereferences it.
    /// </summary>
    private TelerikGrid<SendGridEventViewModel> _grid;

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    [Inject]
    private SendgridService SendgridService { get; set; }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // A new model is built for each read so the grid's current request travels with the latest
        // search text.
        var filter = new SendgridEventsGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request
        };

        (await SendgridService.GetEvents(filter)).ToTelerikDataClientResult(args);

        _initialLoad = false;
    }

    private void OnStateInit(GridStateEventArgs<SendGridEventViewModel> args)
    {
        // Runs at grid state initialisation, so later user sorting replaces it.
        var state = new GridState<SendGridEventViewModel>
        {
            SortDescriptors = new List<SortDescriptor>
            {
                new SortDescriptor { Member = "DateCreatedUtc", SortDirection = ListSortDirection.Descending }
            }
        };

        args.GridState = state;
    }

    private string SearchText
    {
        // A null search reads as an empty string, so a bound input never receives null.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private void OnFilter()
    {
        // Going back to page 1 avoids an empty view. For example, if the grid is on page 5 and
        // only 2 pages match the new search, page 5 would show no rows.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    public void ClearFilter()
    {
        // The fresh model has no search text, so SearchText then reads as "".
        Filter = new SendgridEventsGridFilterModel();
        OnFilter();
    }
}
