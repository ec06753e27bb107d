/*
 * Renders a customer list page: a Telerik grid whose rows are fetched on demand from
 * EX_CustomerService, plus a search box, a show-inactive checkbox, a clear button and an add/edit
 * modal. Whenever a filter value changes, its property setter resets the grid to page one and
 * calls Rebind. That makes the grid call ReadItems, which first asks DebounceHelper whether to
 * skip the read and otherwise builds a filter request from the grid's own request plus the page's
 * filter state. The grid and modal references are only filled in by reference capture during
 * rendering, so the handlers that use them depend on at least one render having happened. The
 * markup is built by hand in BuildRenderTree, and the tuning numbers for the debounce can be
 * edited live on the page.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.Developer.Examples;
using QuareVex.Client.Services.Api.Examples;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Examples;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Developer.Examples;

/// <summary>
/// Requires an authenticated user, uses MainLayout and is rendered only in the browser through the
/// nested render-mode attribute declared at the bottom of the class.
/// </summary>
[Authorize]
[Layout(typeof(MainLayout))]
[Route("/developer/examples/customers")]
[CustomersGridPage.WebAssemblyNoPrerenderRenderMode]
public class CustomersGridPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Set by the reference capture in BuildPageContent; OnFilter calls CurrentPage and Rebind on
    /// it, so it must not run before the first render.
    /// </summary>
    private TelerikGrid<EX_CustomerGridModel> _grid = null!;
    /// <summary>
    /// Filled by reference capture, so it is null until the modal has rendered; both click handlers
    /// check for that.
    /// </summary>
    private CustomerEditModal CustomerEditModal { get; set; } = null!;
    [Inject] private EX_CustomerService EX_CustomerService { get; set; } = null!;

    /// <summary>
    /// Called by the grid through OnRead for paging, sorting, filtering, grouping and every Rebind,
    /// so each filter change ends up here.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        // Passes the current search text and the two tuning values; when the helper answers true,
        // this read is dropped and the grid receives no new data from this call.
        var debounce = await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay);

        if (debounce)
            return;
        
        // A new request is built from the live SearchText and ShowInactive values, and
        // args.Request carries the grid's page, sort, filter and group state to the service.
        var request = new EX_CustomerGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive
        };
        
        var response = await EX_CustomerService.GetGridAsync(request);
        // The extension receives the grid's event args so the service response can be handed back
        // to the grid as its data.
        response.ToTelerikDataClientResult<EX_CustomerGridModel>(args);
        // Only a read that gets past the debounce and the service call hides the loader, because
        // the loader's Visible parameter is bound to this flag.
        _initialLoad = false;
    }

    /// <summary>
    /// With no id (null) this comes from the Add Customer button; a row click supplies the
    /// customer's Id instead.
    /// </summary>
    private async Task AddEditAsync(string? customerId = null)
    {
        if (CustomerEditModal is null)
            return;

        await CustomerEditModal.AddEditAsync(customerId);
    }

    private async Task OnRowClick(GridRowClickEventArgs obj)
    {
        if (CustomerEditModal is null)
            return;
        
        // GridRowClickEventArgs.Item is typed as object, so the pattern check both casts it and
        // ignores anything that is not a grid row model.
        if (obj.Item is not EX_CustomerGridModel customer)
            return;

        await CustomerEditModal.AddEditAsync(customer.Id);
    }
    
    
    public void Dispose()
    {
    }

    /// <summary>
    /// Sequence numbers here and below are fixed literals rising in source order, which Blazor's
    /// diffing uses to match frames between renders, so new frames need numbers that fit the
    /// existing order without reusing one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildPageContent);
        builder.CloseComponent();
    }

    private void BuildPageContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnvironmentPageTitle>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(4, "Customers - ");
            title.AddContent(5, "Spark");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "row");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(11);
        builder.AddComponentParameter(12, "Divider", ">");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(crumbs =>
        {
            crumbs.OpenComponent<HxBreadcrumbItem>(14);
            crumbs.AddComponentParameter(15, "Href", "/developer");
            crumbs.AddComponentParameter(16, "Text", "Developer");
            crumbs.CloseComponent();
            crumbs.AddMarkupContent(17, "\r\n            ");
            crumbs.OpenComponent<HxBreadcrumbItem>(18);
            crumbs.AddComponentParameter(19, "Href", "/developer/examples");
            crumbs.AddComponentParameter(20, "Text", "Examples");
            crumbs.CloseComponent();
            crumbs.AddMarkupContent(21, "\r\n            ");
            crumbs.OpenComponent<HxBreadcrumbItem>(22);
            crumbs.AddComponentParameter(23, "Text", "Customers Grid");
            crumbs.AddComponentParameter(24, "Active", true);
            crumbs.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(25, "\r\n");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "d-flex mb-2");
        builder.AddMarkupContent(28, "<div class=\"page-header\"><div>\r\n            Customers\r\n        </div></div>\r\n    ");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "ms-auto");
        builder.OpenComponent<HxButton>(31);
        builder.AddComponentParameter(32, "Text", "Add Customer");
        builder.AddComponentParameter(33, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddComponentParameter(34, "CssClass", "mb-2");
        builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddEditAsync()));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(36, "\r\n\r\n");

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "d-flex mb-2");

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "flex-fill me-5");
        builder.OpenComponent<HxInputText>(41);
        // OnChange pushes the value when the input's change event fires rather than on each
        // keystroke, and each push goes through the SearchText setter and triggers a grid rebind.
        builder.AddComponentParameter(42, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(43, "Style", "max-width:500px;");
        builder.AddComponentParameter(44, "Label", "Search Name, Email");
        builder.AddComponentParameter(45, "Value", SearchText);
        builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        // The expression tells the input which member it is bound to, as Blazor two-way binding
        // requires alongside Value and ValueChanged.
        builder.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(48, "\r\n    ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "flex-fill me-5");
        builder.OpenComponent<HxTooltip>(51);
        builder.AddComponentParameter(52, "Text", "This number represents the minimum number of characters that must be entered before the debounce allows the service to call the API and search. This number should be defined in the code behind but is adjustable here for demo purposes.");
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<HxInputNumber<int>>(54);
            tooltip.AddComponentParameter(55, "Label", "Minimum Search Characters");
            tooltip.AddComponentParameter(56, "Value", _minimumChars);
            // Changing this value only updates the field; it takes effect on the next ReadItems
            // call, which reads it again.
            tooltip.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _minimumChars = value));
            tooltip.AddComponentParameter(58, "ValueExpression", (Expression<Func<int>>)(() => _minimumChars));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(59, "\r\n    ");

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "flex-fill me-5");
        builder.OpenComponent<HxTooltip>(62);
        builder.AddComponentParameter(63, "Text", "This number represents the delay in milliseconds once the user stops typing before the debounce allows the service to call the API and search. This number should be defined in the code behind but is adjustable here for demo purposes.");
        builder.AddAttribute(64, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<HxInputNumber<int>>(65);
            tooltip.AddComponentParameter(66, "Label", "Debounce Delay (ms)");
            tooltip.AddComponentParameter(67, "Value", _debounceDelay);
            tooltip.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _debounceDelay = value));
            tooltip.AddComponentParameter(69, "ValueExpression", (Expression<Func<int>>)(() => _debounceDelay));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(70, "\r\n    ");

        builder.OpenElement(71, "div");
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxCheckbox>(74);
        builder.AddComponentParameter(75, "CssClass", "me-4");
        builder.AddComponentParameter(76, "Text", "Show Inactive");
        builder.AddComponentParameter(77, "Value", ShowInactive);
        builder.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
        builder.AddComponentParameter(79, "ValueExpression", (Expression<Func<bool>>)(() => ShowInactive));
        builder.CloseComponent();
        builder.AddMarkupContent(80, "\r\n            ");
        builder.OpenComponent<HxButton>(81);
        builder.AddComponentParameter(82, "Text", "Clear");
        builder.AddComponentParameter(83, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(84, "Outline", (bool?)true);
        // ClearFilter replaces the whole filter model, so the search box and checkbox read back
        // the new model's values on the next render.
        builder.AddComponentParameter(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(86, "\r\n");

        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "position-relative");
        builder.OpenComponent<TelerikLoaderContainer>(91);
        // Shown until the first completed read clears _initialLoad in ReadItems.
        builder.AddComponentParameter(92, "Visible", _initialLoad);
        builder.AddComponentParameter(93, "Text", "Please wait...");
        builder.CloseComponent();
        builder.AddMarkupContent(94, "\r\n        ");
        builder.OpenComponent<TelerikGrid<EX_CustomerGridModel>>(95);
        // Paging is server-driven: PageSize 25 travels in args.Request to the service, together
        // with the page number that OnFilter resets.
        builder.AddComponentParameter(96, "Height", "calc(100vh - 210px)");
        builder.AddComponentParameter(97, "Class", "grid-selectable");
        builder.AddComponentParameter(98, "Sortable", true);
        builder.AddComponentParameter(99, "Pageable", true);
        builder.AddComponentParameter(100, "Groupable", true);
        builder.AddComponentParameter(101, "PageSize", 25);
        builder.AddComponentParameter(102, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
        builder.AddComponentParameter(103, "SelectionMode", GridSelectionMode.Single);
        builder.AddComponentParameter(104, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddComponentParameter(105, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClick));
        builder.AddAttribute(106, "GridColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(107);
            columns.AddComponentParameter(108, "Field", "FirstName");
            columns.AddComponentParameter(109, "Title", "First Name");
            columns.CloseComponent();
            columns.AddMarkupContent(110, "\r\n                ");
            columns.OpenComponent<GridColumn>(111);
            columns.AddComponentParameter(112, "Field", "LastName");
            columns.AddComponentParameter(113, "Title", "Last Name");
            columns.CloseComponent();
            columns.AddMarkupContent(114, "\r\n                ");
            columns.OpenComponent<GridColumn>(115);
            columns.AddComponentParameter(116, "Field", "Email");
            columns.AddComponentParameter(117, "Title", "Email");
            columns.CloseComponent();
        }));
        // The captured grid instance is what OnFilter pages and rebinds.
        builder.AddComponentReferenceCapture(118, value => _grid = (TelerikGrid<EX_CustomerGridModel>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(119, "\r\n");

        builder.OpenComponent<CustomerEditModal>(120);
        // When the modal closes, OnFilter sends the grid back to page one and reloads it, so added
        // or edited customers appear.
        builder.AddComponentParameter(121, "ModalClosed", EventCallback.Factory.Create(this, OnFilter));
        builder.AddComponentReferenceCapture(122, value => CustomerEditModal = (CustomerEditModal)value);
        builder.CloseComponent();
    }
    
    #region Filter Panel
    
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;
    /// <summary>
    /// Holds the page's filter state, which the SearchText and ShowInactive properties read and
    /// write. ReadItems copies values out of it rather than sending this instance.
    /// </summary>
    private EX_CustomerGridFilterModel Filter { get; set; } = new EX_CustomerGridFilterModel();
    private string SearchText
    {
        // Falls back to an empty string so the bound input and the debounce call never see null
        // from this getter.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            // Every assignment, even of an unchanged value, rebinds the grid at once; any
            // debouncing happens later, in ReadItems.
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
        // Going back to page one keeps a narrower result set from being shown at a page number
        // past its end, e.g. page 4 of an old 100-row result when the new one has 30 rows.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    public void ClearFilter()
    {
        // A fresh model clears the search text and Show Inactive together, and the single OnFilter
        // call then reloads the grid once.
        Filter = new EX_CustomerGridFilterModel();
        OnFilter();
    }
    
    private bool _initialLoad = true;
    
    #endregion
    
    #region Debounce Filter
    
    /// <summary>
    /// A single instance per page, so the debounce calls made by successive reads all go through
    /// the same helper object.
    /// </summary>
    private DebounceHelper DebounceHelper { get; set; } = new();
    
    /// <summary>
    /// With the default of 3 and 300 ms, these are the values passed to DebounceAsync on every read
    /// until a user edits them in the page's number inputs.
    /// </summary>
    private int _minimumChars = 3;
    private int _debounceDelay = 300;
    
    #endregion

    private sealed class WebAssemblyNoPrerenderRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false turns off prerendering, so the page runs only in the browser's WebAssembly
        /// runtime and is never rendered on the server first.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
    
}
