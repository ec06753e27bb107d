/*
 * Dialog that turns a given list of recurring billables into billables for one sprint. On
 * initialization it loads the open sprint choices and the current sprint in parallel, then
 * preselects the current sprint. Show must supply the list before CreateBillables runs.
 * CreateBillables sends the ids and the selected sprint to the billables service and raises
 * BillablesCreated when the call succeeds.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Net;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Pages.Billing
{
    public partial class CreateBillablesFromRecurringModal
    {
        [Parameter]
        public EventCallback BillablesCreated { get; set; }

        [Inject]
        private BillablesService BillablesService { get; set; }
        [Inject]
        private SprintService SprintService { get; set; }
        [Inject]
        private ProjectService ProjectService { get; set; }
        [Inject]
        private IHxMessengerService MessengerService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        private List<RecurringBillableViewModel> _recurringBillables;
        private IEnumerable<DropdownItem> _sprints;
        private Sprint _currentSprint;
        private string _selectedSprintId;
        private bool _isBusy;

        private HxModal _modal;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The preselection below waits for both loads. If no current sprint comes back, the
            // selected sprint id stays null.
            await Task.WhenAll(LoadSprints(), LoadCurrentSprint());
            _selectedSprintId = _currentSprint?.Id;
        }

        private async Task LoadSprints()
        {
            _sprints = await SprintService.GetOpenSprintSelectors(null, 3);
        }

        private async Task LoadCurrentSprint()
        {
            _currentSprint = await SprintService.GetCurrentSprint();
        }

        public async Task Show(List<RecurringBillableViewModel> recurringBillables)
        {
            _recurringBillables = recurringBillables;

            await _modal.ShowAsync();
        }

        public async Task Close()
        {
            // Clearing the list drops the previous selection, so each Show works only with the
            // list it is given.
            _recurringBillables = null;

            await _modal.HideAsync();
        }

        public async Task CreateBillables()
        {
            _isBusy = true;

            BillablesFromRecurringCreateModel model = new()
            {
                SprintId = _selectedSprintId,
                RecurringBillableIds = _recurringBillables.Select(x => x.Id).ToList(),
            };

            var response = await BillablesService.CreateBillablesFromRecurring(model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The parent callback is awaited before the dialog hides.
                await BillablesCreated.InvokeAsync();
                await _modal.HideAsync();
            }
            else
            {
                // Any status other than 200 shows the response body text as an error message, and
                // the dialog stays open.
                MessengerService.AddError(await response.Content.ReadAsStringAsync());
            }

            // Reached after both the success and the error branch, so the busy flag is reset
            // either way.
            _isBusy = false;
        }
    }
}
