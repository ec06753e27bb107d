/*
 * Lists account types in a Telerik grid and opens an offcanvas editor to add or edit one. Each
 * grid read debounces the search text, then fetches a page through AccountTypeService with the
 * grid's request and hands the result back to the grid. Changing SearchText or clearing the filter
 * resets the grid to page one and rebinds it, which starts a new read.
 */
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api;
using QuareVex.Shared.Models.AccountTypes;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Services.Api.AccountTypes;
using Telerik.Blazor.Components;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Pages.Administration.AccountTypes
{
    [Layout(typeof(MainLayout))]
    [Route("/administration/accounttypes")]
    public partial class Index : IDisposable
    {
        [Inject] protected AccountTypeService AccountTypeService { get; set; }
        
        
        private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }


        bool _initialLoad = true;

        private string _searchText;

        private AccountTypeGridFilterModel Filter { get; set; } = new AccountTypeGridFilterModel();

        private TelerikGrid<AccountTypeGridViewModel> _grid;

        private AccountTypeEditOffcanvas _editOffcanvas;

        private async Task Edit(AccountTypeGridViewModel application)
        {
            await _editOffcanvas.AddEditAsync(application.Id);
        }

        private async Task Add()
        {
            await _editOffcanvas.AddEditAsync(null);
        }


        private async Task ReadItems(GridReadEventArgs args)
        {
            // A read superseded within 300 ms ends in the delay's cancellation exception rather
            // than returning; empty search text skips the delay entirely.
            bool debounce = await DebounceHelper.DebounceAsync(SearchText);
            if(debounce) return;
            
            // A fresh filter carries the grid's paging and sorting request along with the search
            // text.
            var filter = new AccountTypeGridFilterModel
            {
                SearchText = SearchText,
                DataSourceRequest = args.Request
            };
            var response = await AccountTypeService.GetGrid(filter);
            response.ToTelerikDataClientResult(args);

            _initialLoad = false;
        }


        public void Dispose()
        {
        }

        private string SearchText
        {
            // Null becomes empty so the debouncer treats an unset search as empty.
            get => Filter.SearchText ?? "";
            set
            {
                Filter.SearchText = value;
                OnFilter();
            }
        }

        private void OnFilter()
        {
            // The page is reset before Rebind, so the fresh read asks for page one.
            _grid.CurrentPage = 1;
            _grid.Rebind();
        }

        public async Task ClearFilter()
        {
            // Replacing Filter clears SearchText without going through its setter, so OnFilter is
            // called here.
            Filter = new AccountTypeGridFilterModel();
            OnFilter();
        }
    }
}
