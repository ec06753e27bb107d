/*
 * Loads the daily completed-stories report for one date when the page first initializes. It
 * fetches through the injected reporting service, and the result list stays null until the call
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BlazorCurrentDevice;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Telerik.SvgIcons;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using Task = System.Threading.Tasks.Task;
using QuareVex.Client.Services.Api.Reporting;
using QuareVex.Shared.Models.Reporting;
using QuareVex.Client.Layouts;

namespace QuareVex.Client.Pages.Reporting;

[Layout(typeof(MainLayout))]
[Route("/reporting/DailyCompletedStories")]
public partial class DailyCompletedStories
{
    [Inject] ReportingService ReportingService { get; set; }
    [Inject] StateContainer StateContainer { get; set; }
    [Inject] IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// The default is the current local date and time, passed to the service unchanged.
    /// </summary>
    private DateTime _reportDate = DateTime.Now;
    /// <summary>
    /// Null means no result is held yet; otherwise it holds the rows returned for _reportDate.
    /// </summary>
    private List<DailyStoryCompletionReportModel>? _models;
    private bool _showZeroHours = true;

    protected override async Task OnInitializedAsync()
    {
        await GenerateDaily();

    }

    private async Task GenerateDaily()
    {
        // Clearing the list first means that, while the request is pending, the page holds no rows
        // from an earlier date.
        _models = null;
        _models = await ReportingService.GetDailyCompletedStories(_reportDate);
    }
}
