/*
 * Code-behind for a customer page that lists one project's sprint reviews in a Telerik grid, with
 * filters and a PDF preview. Initialization loads the open-sprint dropdown items, and the grid
 * calls ReadItems, which builds a request from the shared Filter model plus the route ProjectId
 * and fetches rows. Each filter property setter writes into Filter and calls OnFilter, which
 * triggers a fresh grid read. PreviewPdf opens an offcanvas, requests the rendered review and
 * stores its bytes in FileData for the viewer.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Pages.Projects;
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared;
using Telerik.Blazor.Components;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.SprintReviews;
using QuareVex.Shared.Extensions;
using QuareVex.Client.Services.Api.Customer;
using System.Net.Http.Json;
using System.Net;
using Microsoft.AspNetCore.Authorization;

namespace QuareVex.Client.Pages.Customer.SprintReviews
{
    public partial class ViewSprintReviews : IDisposable
    {
        [Parameter]
        public string ProjectId { get; set; } = string.Empty;

        private DebounceHelper DebounceHelper { get; set; } = new();
        private int _debounceDelay = 300;

        HxOffcanvas? _pdfOffcanvas;
        SprintReviewEditOffcanvas? _editOffcanvas;
        public TelerikPdfViewer? PdfViewerRef { get; set; }
        public byte[]? FileData { get; set; }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadSelectors();
        }

        private async Task LoadSelectors()
        {
            _sprints = await SprintService.GetOpenSprintSelectors(null);
        }

        private bool _initialLoad = true;
        private async Task ReadItems(GridReadEventArgs args)
        {
            // When DebounceAsync returns true, this read ends without setting any data on args.
            if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
            {
                return;
            }

            // ProjectIds holds only this page's ProjectId, so results stay scoped to the project
            // in the route whatever other filters are set.
            var filter = new SprintReviewGridFilterModel()
            {
                SearchText = SearchText,
                DataSourceRequest = args.Request,
                ShowInactive = ShowInactive,
                SprintIds = SprintIds,
                ProjectIds = new List<string>() { ProjectId},
                StatusIds = StatusIds,
                ClientId = ""
            };

            var result = await SprintReviewService.GetClientSprintReviewGridModels(filter);
            // The service result is copied into args so the grid receives the rows for the
            // requested page.
            result.ToTelerikDataClientResult(args);
            _initialLoad = false;
        }

        private int _minimumChars = 0;
        TelerikGrid<SprintReviewGridViewModel> _grid;
        IEnumerable<DropdownItem> _sprints;
        List<string> _sprintIdsToDisplay;

        private string SearchText
        {
            // The getters on these filter properties fall back to an empty string or a new empty
            // list, so nulls in Filter never reach the read request.
            get => Filter.SearchText ?? "";
            set
            {
                Filter.SearchText = value;
                OnFilter();
            }
        }

        private List<string> SprintIds
        {
            get => Filter.SprintIds ?? new List<string>();
            set
            {
                Filter.SprintIds = value;
                OnFilter();
            }
        }

        private List<string> StatusIds
        {
            get => Filter.StatusIds ?? new List<string>();
            set
            {
                Filter.StatusIds = value;
                OnFilter();
            }
        }

        private bool ShowInactive
        {
            get => Filter.ShowInactive;
            set
            {
                Filter.ShowInactive = value;
                OnFilter();
            }
        }

        private void OnFilter()
        {
            // CurrentPage is set to 1 before Rebind, so the new filter's read starts on page one and a
            // narrowed result never lands on a page past its end.
            _grid.CurrentPage = 1;
            _grid.Rebind();
        }

        public void ClearFilter()
        {
            // Replacing Filter resets all four filter properties at once, because their getters
            // read through it; one OnFilter call then reloads the grid.
            Filter = new SprintReviewGridFilterModel();
            OnFilter();
        }

        private void SelectedSprintsChanged(List<string> args)
        {
            // The chosen ids are kept for display separately, and assigning SprintIds then
            // triggers the grid reload through its setter.
            _sprintIdsToDisplay = args;
            SprintIds = args;
        }

        private SprintReviewGridFilterModel Filter { get; set; } = new();

        private async Task PreviewPdf(string sprintReviewId)
        {
            _loadingPdf = true;
            // The offcanvas is shown before the request, so the loading state is visible while the
            // PDF is fetched.
            await _pdfOffcanvas.ShowAsync();
            var request = new SprintReviewPdfRequestModel()
            {
                SprintReviewId = sprintReviewId
            };
            var pdfData = await SprintReviewService.CreateSprintReviewByteArray(request);
            // FileData is replaced only on a 200 response; other statuses keep the previous
            // document in FileData, while _loadingPdf is still cleared.
            if (pdfData.StatusCode == HttpStatusCode.OK)
            {
                // The response body is a JSON value deserialized into a byte array, rather than
                // raw PDF bytes.
                var pdfDocument = await pdfData.Content.ReadFromJsonAsync<byte[]>();
                FileData = pdfDocument;
            }
            _loadingPdf = false;
        }

        private bool _loadingPdf = false;

        public void Dispose()
        {

        }
    }
}
