/*
 * Loads the events for one message through the injected service and holds them for the component's
 * grid, re-fetching whenever the parameters are set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Sendgrid;
using QuareVex.Shared;
using Telerik.Blazor.Components;
using QuareVex.Shared.Models.Sendgrid;

namespace QuareVex.Client.Components.SendGridEvents
{
    public partial class SendGridDetailsComponent
    {
        [Parameter] public string MessageId { get; set; }
        [Inject] SendgridService SendgridService { get; set; }
        [Inject] StateContainer StateContainer { get; set; }
        [Inject] IAuthorizationService AuthService { get; set; }

        TelerikGrid<SendGridEventViewModel> _grid;
        List<SendGridEventViewModel> _events;

        protected override async Task OnParametersSetAsync()
        {
            // Runs after every parameter update, so a new MessageId replaces the list. Until the
            // first call finishes, _events stays null.
            _events = await SendgridService.GetMessageEvents(MessageId);
        }
    }
}
