/*
 * Code-behind for an offcanvas panel that creates a new ticket comment or edits an existing one.
 * AddEditAsync resets the form state, loads the model through LoadDataAsync and only then opens
 * the panel. Save sends the model as a create when IsNew is set and as an update otherwise. On 200
 * OK the panel closes and OffcanvasClosed fires; otherwise the response body is read as
 * field-to-messages validation errors and shown through _additionalErrors.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Models.Tickets;
using System.Net.Http.Json;

namespace QuareVex.Client.Pages.Customer.Tickets;

public partial class TicketCommentEditOffcanvas
{
    [Inject]
    private CustomerTicketService CustomerTicketService { get; set; } = default!;

    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; } = default!;

    [Inject]
    private UtilitiesService UtilitiesService { get; set; } = default!;

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = default!;

    [Inject]
    private StateContainer StateContainer { get; set; } = default!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = default!;

    [Parameter]
    public EventCallback OffcanvasClosed { get; set; }

    private TicketCommentViewModel? _commentModel;
    private bool IsNew;
    private string Title => !IsNew ? "Edit Comment" : "New Comment";
    private List<string> _additionalErrors = new();
    private bool _saving = false;
    private HxOffcanvas _editOffcanvas = default!;

    public async Task AddEditAsync(string ticketId, string? commentId = null)
    {
        _saving = false;
        // Clearing here keeps errors from an earlier session out of a freshly opened panel.
        _additionalErrors.Clear();
        await LoadDataAsync(ticketId, commentId);
        await _editOffcanvas.ShowAsync();
    }

    protected async Task LoadDataAsync(string ticketId, string? commentId = null)
    {
        IsNew = commentId == null;
        // If a commentId is given but the lookup returns null, a blank model for the ticket is
        // used while IsNew stays false, so Save would send it as an update.
        _commentModel = commentId != null ? await CustomerTicketService.GetTicketCommentById(commentId) ?? new TicketCommentViewModel { TicketId = ticketId } : new TicketCommentViewModel { TicketId = ticketId };

        StateHasChanged();
    }

    private async Task Save()
    {
        _saving = true;
        StateHasChanged();
        if (_commentModel == null)
            return;

        var response = IsNew ?
            await CustomerTicketService.CreateTicketComment(_commentModel) :
            await CustomerTicketService.UpdateTicketComment(_commentModel);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await _editOffcanvas.HideAsync();
            await OffcanvasClosed.InvokeAsync();
            MessengerService.AddInformation(
                $"Comment {(IsNew ? "added" : "updated")} successfully");
        }
        else
        {
            // A body that is empty or not a JSON object of string lists throws here, and the catch
            // turns that into one generic error message.
            Dictionary<string, List<string>>? content = null;
            try
            {
                content = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (Exception)
            {
                MessengerService.AddError(IsNew ? "Unable to add comment" : "Unable to update comment");
            }
            if (content != null)
            {
                foreach (var err in content)
                {
                    // Messages from every key are flattened and the keys are dropped; for example,
                    // {"Text":["Required"]} adds just "Required".
                    _additionalErrors.AddRange(err.Value);
                }
            }
        }
        // Resetting the flag after either outcome lets the user retry after a failed save.
        _saving = false;
    }
}
