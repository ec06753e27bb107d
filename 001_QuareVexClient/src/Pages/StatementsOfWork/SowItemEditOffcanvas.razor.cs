/*
 * Lets a user create, edit or delete one statement-of-work item in a side panel. A parent calls
 * ShowAsync, which opens the panel and then fills _model, either with a blank model tied to the
 * given statement or with one fetched from SowService. Save and DeleteSowItem send _model back
 * through SowService. On an OK response they show a message, raise OnSave and close the panel;
 * otherwise they only show a message.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models.StatementsOfWork;
using System.Net;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    public partial class SowItemEditOffcanvas : ComponentBase
    {
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] protected IHxMessageBoxService MessageBox { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private SowService SowService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Raised after a successful save or delete, before the panel closes, so the parent can
        /// refresh.
        /// </summary>
        [Parameter] public EventCallback OnSave { get; set; }

        private HxOffcanvas _offcanvas;

        private SowItemEditModel _model;

        private bool _isLoading = false;

        /// <summary>
        /// The panel opens before the data loads, so it is visible while _isLoading is true; a null
        /// itemId means a new item.
        /// </summary>
        public async Task ShowAsync(string sowId, string itemId = null)
        {
            await _offcanvas?.ShowAsync();
            await LoadDataAsync(sowId, itemId);
        }

        private async Task LoadDataAsync(string sowId, string itemId = null)
        {
            _isLoading = true;
            if (itemId == null)
            {
                _model = new SowItemEditModel { SowId = sowId };
            }
            else
            {
                _model = await SowService.GetSowItemEditModel(itemId);
            }
            _isLoading = false;
            // A parent calls ShowAsync, so this component asks for its own re-render to show the
            // loaded model.
            StateHasChanged();
        }

        public async Task Save()
        {
            if (_model == null)
            {
                return;
            }
            HttpResponseMessage response;
            // A null Id marks the blank model built in LoadDataAsync, which is created; a fetched
            // model is updated.
            if (_model.Id == null)
            {
                response = await SowService.CreateSowItem(_model);
            }
            else
            {
                response = await SowService.UpdateSowItem(_model);
            }
            // Only status 200 counts as success; any other status leaves the panel open with
            // _model unchanged.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Item successfully saved");
                await OnSave.InvokeAsync();
                await _offcanvas?.HideAsync();
            }
            else
            {
                MessengerService.AddInformation("Failed to create Item");
            }
        }

        private async Task DeleteSowItem()
        {
            // An item that has not been saved has nothing to delete.
            if (_model.Id == null)
            {
                return;
            }
            if (!await MessageBox.ConfirmAsync("Are you sure you want to delete this item?"))
            {
                return;
            }
            var response = await SowService.DeleteSowItem(_model.Id);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Item successfully deleted");
                await OnSave.InvokeAsync();
                await _offcanvas?.HideAsync();
            }
            else
            {
                MessengerService.AddInformation("Failed to delete Item");
            }
        }
    }
}
