/*
 * Shows a release's work items and commits in an offcanvas panel. ShowAsync stores the release id,
 * loads the work-item model and the release through ApplicationReleaseService, and only then opens
 * the panel. The commits grid asks ReadItems for each page, which sends the stored id along with
 * the grid's request. The copy action turns the loaded stories into plain text and writes it to
 * the browser clipboard.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Environment;
using QuareVex.Shared;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Extensions;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.ApplicationReleases;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ApplicationReleases;


namespace QuareVex.Client.Pages.ApplicationReleases
{
    public partial class ReleaseWorkItemsOffcanvas
    {
        /// <summary>
        /// Work items from GetReleaseWorkItems; stays null until ShowAsync has loaded a release.
        /// </summary>
        private ApplicationReleaseWorkItemsModel _model = null;
        private ApplicationReleaseEditModel _release = null;
        private TelerikGrid<ApplicationReleaseCommitsGridViewModel> _grid;
        private bool _saving;
        private HxOffcanvas _editOffcanvas;
        private HxCollapse _storiesCollapse;
        private HxCollapse _ticketsCollapse;
        private HxCollapse _tasksCollapse;
        /// <summary>
        /// One flag per section, kept next to the matching collapse component.
        /// </summary>
        private bool _storiesCollapsed;
        private bool _ticketsCollapsed;
        private bool _tasksCollapsed;

        [CascadingParameter]
        private Task<AuthenticationState> AuthState { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; }

        [Inject]
        protected DevOpsService DevOpsService { get; set; }

        [Inject]
        protected EnvironmentService EnvironmentService { get; set; }

        [Inject]
        protected ClientService ClientService { get; set; }

        [Inject]
        protected ApplicationReleaseService ApplicationReleaseService { get; set; }

        [Inject]
        protected UserService UserService { get; set; }

        /// <summary>
        /// Set by ShowAsync and read by ReadItems on every grid request, so the grid's data follows
        /// whichever release was shown last.
        /// </summary>
        private string _releaseId { get; set; }

        [Parameter]
        public EventCallback OffcanvasClosed { get; set; }

        protected override async Task OnInitializedAsync()
        {

        }

        /// <summary>
        /// Read handler for the Telerik grid: it pairs the grid's request (paging, sorting,
        /// filters) with the current release id, and ToTelerikDataClientResult copies the service
        /// result back into args.
        /// </summary>
        private async Task ReadItems(GridReadEventArgs args)
        {
            var filterModel = new ApplicationReleaseCommitsGridFilterModel()
            {
                ReleaseId = _releaseId,
                DataSourceRequest = args.Request
            };

            var result = await ApplicationReleaseService.GetCommitsGrid(filterModel);

            result.ToTelerikDataClientResult(args);

            _initialLoad = false;
        }

        /// <summary>
        /// The id is stored before loading so grid reads use it, and the data is loaded before
        /// showing so the panel opens already filled.
        /// </summary>
        public async Task ShowAsync(string releaseId)
        {
            _releaseId = releaseId;
            await LoadDataAsync(releaseId);
            await _editOffcanvas.ShowAsync();
        }

        protected async Task LoadDataAsync(string releaseId = null)
        {
            // The two calls run one after the other, and StateHasChanged re-renders only after
            // both fields are set.
            _model = await ApplicationReleaseService.GetReleaseWorkItems(releaseId);
            _release = await ApplicationReleaseService.GetById(releaseId);

            StateHasChanged();
        }

        /// <summary>
        /// Builds one line per story, for example number 12 named Login gives "12 - Login\n". No
        /// stories copies an empty string. It reads _model, so it needs ShowAsync to have run
        /// first.
        /// </summary>
        private async Task CopyStoryListAsync()
        {
            var text = "";
            foreach (var item in _model.Stories)
            {
                text += $"{item.StoryNumber} - {item.Name}\n";
            }

            await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
            MessengerService.AddInformation("Items copied to clipboard");
        }
    }
}
