using System.Net;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Models.Tickets;
using Task = System.Threading.Tasks.Task;

namespace QuareVex.Client.Pages.Tickets;

public partial class TicketEditOffcanvas : ComponentBase, IAsyncDisposable
{
	private async Task OnStarClick()
	{
		// Computed once so the server call and the local update use the same value.
		bool newStarredState = !_ticketModel.IsStarred;

		if (IsNew)
		{
			// Immediately Update the UI, since the ticket doesn't exist as of yet to mark as starred.
			// No need to call the API & reload all the tickets.
			_ticketModel.IsStarred = newStarredState;
			return;
		}
		
		var response = await TicketService.UpdateIsStarred(_ticketModel.Id, newStarredState);

		// Only a 200 response marks the star on screen; any other status leaves the model and list
		// unchanged, so the star keeps reflecting the server.
		if (response.StatusCode == HttpStatusCode.OK)
		{
			// Immediately Update the UI
			_ticketModel.IsStarred = newStarredState;

			// Update the Tickets Collection
			await this.TicketSaved.InvokeAsync();
		}
	}
}
