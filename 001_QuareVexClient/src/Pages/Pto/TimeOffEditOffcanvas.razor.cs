/*
 * Backs an offcanvas form for adding, editing and deleting a PTO request through PtoService. A
 * parent calls AddEditAsync with a request id to edit or with none to add; LoadDataAsync sets the
 * model and title, and the panel is then shown. Saving and deleting both follow the same pattern.
 * On a 200 status they raise PtoRequestSaved, hide the panel and show a message; otherwise they
 * append any error strings from the response body to _additionalErrors.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Extensions;
using QuareVex.Client.Services.Api.Pto;
using QuareVex.Shared.Models.Pto;
using System.Net;
using System.Net.Http.Json;

namespace QuareVex.Client.Pages.Pto;

public partial class TimeOffEditOffcanvas : ComponentBase
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private PtoService PtoService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    [Parameter] public EventCallback PtoRequestSaved { get; set; }

    private PtoRequestEditModel _model = new();
    private HxOffcanvas _offcanvas;

    private List<string> _additionalErrors = new();
    private string Title = string.Empty;
    private bool IsNew;

    /// <summary>
    /// IsApproved and IsDenied keep the two flags exclusive. Setting either one to true clears the
    /// other, while setting one to false leaves the other unchanged. For example, with approved
    /// true, setting IsDenied to true gives approved false and denied true.
    /// </summary>
    private bool IsApproved
    {
        get => _model.IsApproved;
        set
        {
            _model.IsApproved = value;
            if (value)
            {
                _model.IsDenied = false;
            }
        }
    }

    private bool IsDenied
    {
        get => _model.IsDenied;
        set
        {
            _model.IsDenied = value;
            if (value)
            {
                _model.IsApproved = false;
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    private async Task OnValidSubmit()
    {
        HttpResponseMessage msg;

        if (IsNew)
        {
            msg = await PtoService.CreatePtoRequest(_model);
        }
        else
        {
            msg = await PtoService.UpdatePtoRequest(_model);
        }

        // Only status 200 counts as success; any other status takes the error branch.
        if (msg.StatusCode == HttpStatusCode.OK)
        {
            await PtoRequestSaved.InvokeAsync();
            await _offcanvas.HideAsync();
            MessengerService.AddInformation("PTO Request saved successfully");
        }
        else
        {
            var errors = await msg.Content.ReadFromJsonAsync<List<string>>();
            if (errors is not null)
            {
                // Errors accumulate across repeated failed attempts until AddEditAsync clears
                // them.
                _additionalErrors.AddRange(errors);
            }
            MessengerService.AddError("Error saving PTO request");
        }
    }

    public async Task AddEditAsync(string? requestId = null)
    {
        // Clearing first keeps messages from an earlier opening out of this one.
        _additionalErrors.Clear();
        await LoadDataAsync(requestId);
        await _offcanvas.ShowAsync();
    }

    protected async Task LoadDataAsync(string? requestId = null)
    {
        IsNew = requestId is null;
        if (requestId is not null)
        {
            // If the lookup returns null, a fresh active model is used, but IsNew stays false, so
            // a submit goes to UpdatePtoRequest.
            _model = await PtoService.GetEditModelById(requestId) ?? new()
            {
                IsActive = true,
            };
        }
        else
        {
            _model = new()
            {
                IsActive = true,
            };
        }
        
        Title = IsNew ? "Add Request" : "Edit Request";
        // Re-renders so the form shows the new model and title.
        StateHasChanged();
    }

    private async Task Delete()
    {
        if (_model is null)
        {
            return;
        }

        var msg = await PtoService.DeletePtoRequest(_model.Id);

        if (msg.StatusCode == HttpStatusCode.OK)
        {
            await PtoRequestSaved.InvokeAsync();
            await _offcanvas.HideAsync();
            MessengerService.AddInformation("PTO Request deleted successfully");
        }
        else
        {
            var errors = await msg.Content.ReadFromJsonAsync<List<string>>();
            if (errors is not null)
            {
                _additionalErrors.AddRange(errors);
            }
            MessengerService.AddError("Error deleting PTO request");
        }
    }
}
