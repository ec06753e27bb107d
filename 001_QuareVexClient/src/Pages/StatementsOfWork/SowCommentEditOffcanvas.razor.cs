/*
 * Drives an offcanvas panel for creating or editing a comment on a statement of work. A parent
 * calls AddEditAsync, which clears the model, shows the panel, then loads either an existing
 * comment by id or a fresh model tied to SowId and an optional parent comment. Save creates or
 * updates through SowService depending on whether the model has an Id. It reports the outcome
 * through the messenger, and on success fires OnSave and hides the panel.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models.StatementsOfWork;
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Layouts;
using QuareVex.Client.Components.Generic;
using Microsoft.AspNetCore.Authorization;

namespace QuareVex.Client.Pages.StatementsOfWork;

public partial class SowCommentEditOffcanvas : ComponentBase
{
    [Inject] IHxMessengerService MessengerService { get; set; }
    [Inject] SowService SowService { get; set; }
    [Inject] StateContainer StateContainer { get; set; }

    [Inject] private IAuthorizationService AuthService { get; set; }

    [Parameter] public string SowId { get; set; }
    [Parameter] public EventCallback OnSave { get; set; }

    private HxOffcanvas _offcanvas;
    private SowCommentEditModel _model;
    private bool IsNew;
    private string Title => IsNew ? "New Comment" : "Edit Comment";

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    public async Task AddEditAsync(string commentId = null, string parentCommentId = null)
    {
        // Cleared before showing, so the panel does not display the previous comment while
        // loading, and Save does nothing until loading finishes.
        _model = null;
        await _offcanvas.ShowAsync();
        await LoadDataAsync(commentId, parentCommentId);
    }

    protected async Task LoadDataAsync(string commentId = null, string parentCommentId = null)
    {
        IsNew = commentId == null;

        if (commentId != null)
        {
            _model = await SowService.GetSowCommentEditModel(commentId);
            // If no model comes back for the id, a new one is used instead.
            _model ??= new SowCommentEditModel { SowId = SowId, ParentCommentId = parentCommentId };
        }
        else
            _model = new SowCommentEditModel() { SowId = SowId, ParentCommentId = parentCommentId };

        StateHasChanged();
    }

    public async Task Save()
    {
        if (_model == null) return;

        HttpResponseMessage response;

        // A null Id marks a comment not yet stored.
        if (_model.Id == null)
            response = await SowService.CreateSowComment(_model);
        else
            response = await SowService.UpdateSowComment(_model);

        // Only 200 counts as success; any other status, including 201 or 204, takes the failure
        // branch and leaves the panel open.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Comment successfully saved");

            await OnSave.InvokeAsync();
            await _offcanvas?.HideAsync();
        }
        else
            MessengerService.AddInformation("Failed to create comment");
    }
}
