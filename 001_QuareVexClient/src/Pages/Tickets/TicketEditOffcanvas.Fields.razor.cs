/*
 * Declares the injected services and starting form state for the ticket edit offcanvas, one part
 * of a partial component whose other parts share these members. It also forces the component to
 * render as interactive WebAssembly without prerendering. Dependency injection fills the services
 * before any lifecycle method runs, and the lists and models start empty rather than null.
 */
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Extensions;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.Tickets;
using QuareVex.Shared.Models.Users;
using Havit.Blazor.Components.Web;

namespace QuareVex.Client.Pages.Tickets;

[TicketEditOffcanvas.NoPrerenderWebAssemblyRenderMode]
public partial class TicketEditOffcanvas
{
    /// <summary>
    /// These [Inject] properties are set by the framework after construction and before
    /// initialization. They can be used from initialization onward, but not from a constructor.
    /// </summary>
    [Inject] private BillablesService BillablesService { get; set; }
    [Inject] private QuickbooksService QuickbooksService { get; set; }
    [Inject] private UserService UserService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private UtilitiesService UtilitiesService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private TicketService TicketService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null, so it can be enumerated before any comments are
    /// loaded.
    /// </summary>
    private List<TicketCommentViewModel> _comments = new List<TicketCommentViewModel>();
    private TicketCommentEditModel _commentModel = new TicketCommentEditModel();
    private List<TicketFile> _addedTicketFiles = new List<TicketFile>();

    /// <summary>
    /// The tab key shown first. It stays in a field so the selection is kept across re-renders of
    /// the component.
    /// </summary>
    private string _persistentTabId = "details";
    private List<string> _additionalErrors = new List<string>();

    /// <summary>
    /// The nested attribute returns a new InteractiveWebAssemblyRenderMode with prerendering turned
    /// off. As a result the component renders only in the browser and never first on the server.
    /// </summary>
    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
