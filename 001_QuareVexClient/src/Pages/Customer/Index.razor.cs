/*
 * A customer dashboard page, open only to signed-in users and run in the browser without
 * prerendering. It loads the user's client record and five summary counts at the same time, then
 * builds its markup in code rather than in a template. OnInitializedAsync fills private fields
 * that the render methods read. Until those loads finish, the counts show their "0" defaults.
 * Inside the layout, an AuthorizeView checks the "Customer User" policy and renders either the
 * count cards or a redirect to the site root.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Models.Clients;
using QuareVex.Client.Services.Api.Dashboard;

namespace QuareVex.Client.Pages.Customer;

[Authorize]
[Route("/customerdashboard")]
[Layout(typeof(Layouts.MainLayout))]
[Index.InteractiveWebAssemblyWithoutPrerendering]
public class Index : ComponentBase
{
    [Inject]
    protected DashboardService DashboardService { get; set; } = null!;

    [Inject]
    protected ClientService ClientService { get; set; } = null!;

    [Inject]
    StateContainer StateContainer { get; set; } = null!;

    [Inject]
    private Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Each Task.Run writes only its own field, so the six service calls share no state and can
        // run at once.
        var ClientTask = Task.Run(async () =>
            _Client = await ClientService.GetUsersClient());

        var TicketsTask = Task.Run(async () =>
            _totalOpenTickets = await DashboardService.GetTotalOpenTickets());

        var TestsTask = Task.Run(async () =>
            _totalReleases = await DashboardService.GetTotalActiveReleases());

        var TestCaseTask = Task.Run(async () =>
            _totalTests = await DashboardService.GetTotalActiveTests());

        var ProposalTask = Task.Run(async () =>
            _totalProposals = await DashboardService.GetTotalProposals());

        var InvoiceTask = Task.Run(async () =>
            _totalInvoices = await DashboardService.GetTotalInvoices());
        
        // Awaiting every task means the render after initialization sees all results. If any call
        // throws, the exception comes out of this await once all six tasks have finished.
        await Task.WhenAll(ClientTask, TicketsTask, TestsTask, TestCaseTask, ProposalTask, InvoiceTask);
    }   

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants so Blazor's diff can match frames across renders.
        // Each nested RenderFragment starts its own numbering at 0.
        builder.OpenComponent<EnvironmentPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Dashboard")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikLayout>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(0);
            layout.AddComponentParameter(1, nameof(AuthorizeView.Policy), "Customer User");
            // Both fragments ignore the AuthenticationState argument and hand back a method group
            // as the content.
            layout.AddAttribute(2, nameof(AuthorizeView.Authorized),
                (RenderFragment<AuthenticationState>)(_ => RenderDashboard));
            layout.AddAttribute(3, nameof(AuthorizeView.NotAuthorized),
                (RenderFragment<AuthenticationState>)(_ => RenderRedirectHome));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderDashboard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page-header");
        builder.AddContent(2, _Client.Name);
        builder.CloseElement();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex justify-content-center gap-3 mb-4 mt-3");
        // Each card needs its own sequence number here. RenderCountCard wraps its body in a
        // region, so its inner numbers never clash with these.
        RenderCountCard(builder, 5, "/customer/tickets", _totalOpenTickets, "Open Tickets");
        RenderCountCard(builder, 6, "/customer/proposals", _totalProposals, "Proposals");
        RenderCountCard(builder, 7, "/customer/invoices", _totalInvoices, "Invoices");
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex justify-content-center gap-3 mb-4 mt-3");
        // Both test counts link to the same "/testsuites" page.
        RenderCountCard(builder, 10, "/testsuites", _totalReleases, "Active Releases");
        RenderCountCard(builder, 11, "/testsuites", _totalTests, "Active Tests");
        builder.CloseElement();
    }

    private static void RenderCountCard(RenderTreeBuilder builder, int sequence, string href, string count, string label)
    {
        // The region gives each card its own sequence scope, so the fixed numbers 0–7 inside can
        // repeat on every call. Only the caller's sequence value must be unique within the parent.
        builder.OpenRegion(sequence);
        builder.OpenComponent<HxCard>(0);
        builder.AddComponentParameter(1, nameof(HxCard.CssClass), "w-100");
        builder.AddAttribute(2, nameof(HxCard.BodyTemplate), (RenderFragment)(body =>
        {
            body.OpenElement(0, "div");
            body.AddAttribute(1, "class", "fs-1 fw-bold text-center");
            body.OpenElement(2, "a");
            body.AddAttribute(3, "href", href);
            // The count is rendered as plain link text. For example, a service result of "12"
            // shows as a large bold 12 that links to href.
            body.AddContent(4, count);
            body.CloseElement();
            body.CloseElement();

            body.OpenElement(5, "div");
            body.AddAttribute(6, "class", "text-muted text-center");
            body.AddContent(7, label);
            body.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderRedirectHome(RenderTreeBuilder builder)
    {
        // Users who fail the policy are sent to "/".
        builder.OpenComponent<RedirectTo>(0);
        builder.AddComponentParameter(1, "Url", "/");
        builder.CloseComponent();
    }

    /// <summary>
    /// The defaults are shown on the first render, before the service calls return.
    /// </summary>
    private string _totalOpenTickets = "0";
    private string _totalReleases = "0";
    private string _totalTests = "0";
    private string _totalProposals = "0";
    private string _totalInvoices = "0";
    /// <summary>
    /// A new, empty view model keeps _Client non-null while RenderDashboard reads Name before
    /// GetUsersClient returns.
    /// </summary>
    private ClientEditViewModel _Client = new();

    /// <summary>
    /// Turning off prerendering means initialization and the service calls run only in the browser,
    /// rather than once on the server and again on the client.
    /// </summary>
    private sealed class InteractiveWebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
