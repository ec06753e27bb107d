/*
 * Lists email campaigns (email templates) in a sortable, pageable grid, with a search box, a
 * show-inactive toggle, and per-row edit and delete actions, all gated by permission policies. On
 * initialization, and again after each filter change or successful delete, LoadEmailCampaigns
 * fetches the list through MarketingService using the shared Filter and stores it in
 * _emailTemplates, which the grid reads on the next render. The markup is built by hand:
 * BuildRenderTree wraps BuildPage, which composes the card header, the card body, the grid columns
 * and the cell builders. The offcanvas reference is captured during rendering and is only used
 * later, from the New Campaign button. The offcanvas's TemplateSaved callback navigates to the
 * saved campaign's edit page.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Marketing;
using QuareVex.Shared.Models.Marketing;
using System.Linq.Expressions;
using System.Net;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Marketing;

/// <summary>
/// The WebAssemblyRenderMode attribute is the private nested class at the bottom of this component,
/// so the page runs interactively in the browser without server prerendering.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/marketing/emailcampaigns")]
[WebAssemblyRenderMode]
public class EmailCampaigns : ComponentBase
{

    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    /// <summary>
    /// The only data source on this page: it supplies the filtered list and performs deletes.
    /// </summary>
    [Inject] private MarketingService MarketingService { get; set; }

    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Drives the loader's visibility. It is set to true at the start of every reload and back to
    /// false once the fetch returns, so it is not only true on the first load.
    /// </summary>
    private bool _initialLoad = true;
    /// <summary>
    /// Stays null until the first fetch completes, so the grid's first render receives null Data.
    /// </summary>
    private List<EmailTemplateViewModel> _emailTemplates;
    private TelerikGrid<EmailTemplateViewModel> _grid;

    /// <summary>
    /// Assigned by the reference capture in BuildPage, so it is null until the page has rendered
    /// once; AddEditAsync relies on that first render having happened.
    /// </summary>
    private AddEmailCampaignOffcanvas _addOffcanvas;
    /// <summary>
    /// A mutable filter that both property setters write into. ClearFilter swaps in a fresh
    /// instance instead of resetting fields.
    /// </summary>
    private EmailTemplateFilterModel Filter = new EmailTemplateFilterModel();

    /// <summary>
    /// Blazor renders once when this await yields, so the first paint shows the loader over an
    /// empty grid, and the list appears after the fetch.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadEmailCampaigns();
    }

    private async Task LoadEmailCampaigns()
    {
        _initialLoad = true;

        _emailTemplates = await MarketingService.GetEmailTemplates(Filter);

        _initialLoad = false;
        // Reloads started through Task.Run from the filter setters run outside a Blazor event
        // handler, so nothing re-renders automatically; this call pushes the new list and the
        // loader state to the UI.
        StateHasChanged();

    }


    /// <summary>
    /// Delegates to the offcanvas component captured during rendering. It can only run after
    /// BuildPage has rendered that component.
    /// </summary>
    private async Task AddEditAsync()
    {
        await _addOffcanvas.AddEditAsync();
    }


    /// <summary>
    /// Also wired as the offcanvas's TemplateSaved callback, so a newly saved campaign opens its
    /// edit page directly; for example, id "abc" navigates to /marketing/emailcampaign/abc/edit
    /// without a full page reload.
    /// </summary>
    private async Task EditTemplate(string templateId)
    {
        NavigationManager.NavigateTo($"/marketing/emailcampaign/{templateId}/edit", forceLoad: false, replace: false);
    }

    /// <summary>
    /// Asks for confirmation first and returns without calling the API if the user declines.
    /// </summary>
    private async Task DeleteTemplate(string templateId)
    {
        var confirm = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this campaign?");
        if (confirm is false)
        {
            return;
        }

        var response = await MarketingService.DeleteEmailTemplate(templateId);

        // Only an exact 200 OK counts as success. Any other status, including other 2xx codes such
        // as 204, shows the error message and leaves the list unchanged.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            MessengerService.AddError("Error deleting campaign");
        }
        else
        {
            MessengerService.AddInformation("Successfully deleted campaign");

            // The list is refreshed only after a successful delete.
            await LoadEmailCampaigns();
        }
    }

    /// <summary>
    /// The getter maps a null filter value to an empty string so the text input is never bound to
    /// null. The setter stores the text and starts a reload without awaiting it, so the input's
    /// ValueChanged callback completes immediately.
    /// </summary>
    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            Task.Run(OnFilter);
        }
    }

    /// <summary>
    /// Same fire-and-forget pattern as SearchText: every toggle of the checkbox triggers a fresh
    /// server fetch with the updated filter.
    /// </summary>
    private bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            Task.Run(OnFilter);
        }
    }



    /// <summary>
    /// A parameterless Task-returning adapter so the reload can be handed to Task.Run as a
    /// delegate.
    /// </summary>
    private async Task OnFilter()
    {
        await LoadEmailCampaigns();
    }




    /// <summary>
    /// Resets both the search text and ShowInactive to the model's defaults by replacing Filter,
    /// then reloads without awaiting. The inputs pick up the cleared values through the property
    /// getters on the next render.
    /// </summary>
    public void ClearFilter()
    {
        Filter = new EmailTemplateFilterModel();

        Task.Run(OnFilter);

    }

    /// <summary>
    /// A hand-written equivalent of Razor markup. Sequence numbers restart inside each fragment and
    /// must stay fixed so Blazor's diffing can match elements between renders. The whole page sits
    /// inside an AuthorizeView for the given policy, and users failing that policy get RedirectTo
    /// with "/".
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            layout.AddComponentParameter(3, "Policy", "Permissions.Clients.ViewList");
            // The authentication state is ignored; the Authorized fragment simply renders
            // BuildPage.
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => BuildPage));
            layout.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirect =>
            {
                redirect.OpenComponent<RedirectTo>(0);
                redirect.AddComponentParameter(1, "Url", "/");
                redirect.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPage(RenderTreeBuilder builder)
    {
        // Inline styles for the custom-ellipsis class, which truncates grid cell text on one line,
        // and an override that makes every Bootstrap offcanvas size variant 90% of the viewport
        // height.
        builder.AddMarkupContent(0,
            "<style>\r\n" +
            "    div.custom-ellipsis,\r\n" +
            "    /* OnCellRender */\r\n" +
            "    .k-grid td.custom-ellipsis,\r\n" +
            "    /* OnRowRender */\r\n" +
            "    .k-grid tr.custom-ellipsis .k-table-td {\r\n" +
            "        overflow: hidden;\r\n" +
            "        text-overflow: ellipsis;\r\n" +
            "        white-space: nowrap;\r\n" +
            "    }\r\n\r\n" +
            "    .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {\r\n" +
            "        --bs-offcanvas-height: 90vh !important;\r\n" +
            "    }\r\n" +
            "</style>");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "row");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-md");
        builder.OpenComponent<HxCard>(5);
        builder.AddAttribute(6, "HeaderTemplate", (RenderFragment)BuildCardHeader);
        builder.AddAttribute(7, "BodyTemplate", (RenderFragment)BuildCardBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The offcanvas is rendered once, outside the card. Its reference is captured here for
        // AddEditAsync, and its save callback is routed to EditTemplate.
        builder.OpenComponent<AddEmailCampaignOffcanvas>(8);
        builder.AddComponentParameter(9, "TemplateSaved", EventCallback.Factory.Create<string>(this, EditTemplate));
        builder.AddComponentReferenceCapture(10, value => _addOffcanvas = (AddEmailCampaignOffcanvas)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the card title and the New Campaign button. Users without the EditEmailTemplates
    /// policy see the same button disabled, wrapped in a tooltip explaining why.
    /// </summary>
    private void BuildCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        builder.AddMarkupContent(2, "<h5>Email Campaigns</h5>");
        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "Permissions.Marketing.EditEmailTemplates");
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => button =>
        {
            button.OpenComponent<HxButton>(0);
            // The click handler goes through AddEditAsync, which forwards to the captured
            // offcanvas.
            button.AddComponentParameter(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await AddEditAsync()));
            button.AddComponentParameter(2, "Color", ThemeColor.Primary);
            button.AddComponentParameter(3, "Size", ButtonSize.Small);
            button.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "New Campaign")));
            button.CloseComponent();
        }));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(0);
            tooltip.AddComponentParameter(1, "Text", "You don't have the required permission to edit email templates.");
            tooltip.AddAttribute(2, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<HxButton>(0);
                button.AddComponentParameter(1, "Enabled", false);
                button.AddComponentParameter(2, "Color", ThemeColor.Primary);
                button.AddComponentParameter(3, "Size", ButtonSize.Small);
                button.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "New Campaign")));
                button.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds a filter row (search, Show Inactive, Clear) above the loader and the grid. Each
    /// filter control writes through the properties above, and those writes are what trigger
    /// reloads.
    /// </summary>
    private void BuildCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row gy-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-8");
        builder.OpenComponent<HxInputText>(4);
        builder.AddComponentParameter(5, "Placeholder", "Search");
        // With OnChange, the search value commits when the input loses focus or the user presses
        // Enter, not on every keystroke, so a fetch happens once per edit rather than per
        // character.
        builder.AddComponentParameter(6, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(7, "Value", SearchText);
        // Routes the new value through the SearchText setter, which updates Filter and starts the
        // reload.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SearchText = value));
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "col-md-4");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxCheckbox>(14);
        builder.AddComponentParameter(15, "CssClass", "me-4");
        builder.AddComponentParameter(16, "Text", "Show Inactive");
        builder.AddComponentParameter(17, "Value", ShowInactive);
        // Routes through the ShowInactive setter, so each toggle reloads from the server.
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => ShowInactive = value));
        builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<bool>>)(() => ShowInactive));
        builder.CloseComponent();
        builder.OpenComponent<HxButton>(20);
        builder.AddComponentParameter(21, "Text", "Clear");
        builder.AddComponentParameter(22, "Color", ThemeColor.Secondary);
        builder.AddComponentParameter(23, "Outline", true);
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "row");
        builder.AddAttribute(27, "style", "margin-top: 20px");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "col-md");

        builder.OpenComponent<TelerikLoaderContainer>(30);
        // Bound to _initialLoad, so the loader also covers the grid during later reloads, not only
        // the first one.
        builder.AddComponentParameter(31, "Visible", _initialLoad);
        builder.AddComponentParameter(32, "Text", "Please wait...");
        builder.CloseComponent();

        builder.OpenComponent<TelerikGrid<EmailTemplateViewModel>>(33);
        builder.AddComponentParameter(34, "Height", "calc(100vh - 190px)");
        builder.AddComponentParameter(35, "Sortable", true);
        builder.AddComponentParameter(36, "Pageable", true);
        builder.AddComponentParameter(37, "Groupable", true);
        // The grid receives the whole fetched list through Data with no OnRead handler, so paging
        // (25 rows per page), sorting, grouping and the column filter menus all work in memory on
        // the loaded rows.
        builder.AddComponentParameter(38, "PageSize", 25);
        builder.AddComponentParameter(39, "Data", (IEnumerable<EmailTemplateViewModel>)_emailTemplates);
        // Adds the row-hover class to every row at render time.
        builder.AddComponentParameter(40, "OnRowRender", (Action<GridRowRenderEventArgs>)(args => args.Class = "row-hover"));
        builder.AddComponentParameter(41, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(42, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(43, "GridColumns", (RenderFragment)BuildGridColumns);
        builder.AddComponentReferenceCapture(44, value => _grid = (TelerikGrid<EmailTemplateViewModel>)value);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The first four columns bind by property-name strings, which must match
    /// EmailTemplateViewModel's property names. Status and Actions have no Field and are rendered
    /// by templates.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", "Name");
        builder.AddComponentParameter(2, "Title", "Name");
        builder.AddComponentParameter(3, "Width", "300px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(4);
        builder.AddComponentParameter(5, "Field", "CreatedByName");
        builder.AddComponentParameter(6, "Title", "Created By");
        builder.AddComponentParameter(7, "Width", "200px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(8);
        builder.AddComponentParameter(9, "Field", "LastModifiedByName");
        builder.AddComponentParameter(10, "Title", "Last Edited By");
        builder.AddComponentParameter(11, "Width", "200px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(12);
        builder.AddComponentParameter(13, "Field", "TotalTargets");
        builder.AddComponentParameter(14, "Title", "# of Recipients");
        builder.AddComponentParameter(15, "Width", "140px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(16);
        builder.AddComponentParameter(17, "Title", "Status");
        builder.AddComponentParameter(18, "Width", "140px;");
        // The row context arrives as object. An `as` cast that does not match yields null, which
        // the cell builders handle by rendering nothing.
        builder.AddAttribute(19, "Template", (RenderFragment<object>)(context => cell => BuildStatusCell(cell, context as EmailTemplateViewModel)));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(20);
        builder.AddComponentParameter(21, "Width", "100px;");
        builder.AddComponentParameter(22, "Editable", false);
        builder.AddAttribute(23, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(0, "Actions")));
        builder.AddAttribute(24, "Template", (RenderFragment<object>)(context => cell => BuildActionsCell(cell, context as EmailTemplateViewModel)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows a green SENT badge only when IsSent is true and DateSentUtc has a value. For example,
    /// IsSent true with a null date still shows UNSENT. The date uses the current culture's short
    /// date pattern and is displayed as stored, without conversion from UTC.
    /// </summary>
    private void BuildStatusCell(RenderTreeBuilder builder, EmailTemplateViewModel model)
    {
        if (model is null)
        {
            return;
        }

        if (model.IsSent && model.DateSentUtc.HasValue)
        {
            builder.OpenComponent<HxBadge>(0);
            builder.AddComponentParameter(1, "CssClass", "w-100");
            builder.AddComponentParameter(2, "Color", ThemeColor.Success);
            builder.AddComponentParameter(3, "Type", BadgeType.RoundedPill);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, $"SENT {model.DateSentUtc.Value:d}")));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<HxBadge>(5);
        builder.AddComponentParameter(6, "CssClass", "w-100");
        builder.AddComponentParameter(7, "Color", ThemeColor.Primary);
        builder.AddComponentParameter(8, "Type", BadgeType.RoundedPill);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, "UNSENT")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Authorized users get clickable edit and delete icons bound to this row's Id. Other users get
    /// the same icons faded to 50% opacity with no click handlers, each inside an explanatory
    /// tooltip.
    /// </summary>
    private void BuildActionsCell(RenderTreeBuilder builder, EmailTemplateViewModel model)
    {
        if (model is null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hover-target");
        builder.OpenComponent<AuthorizeView>(2);
        builder.AddComponentParameter(3, "Policy", "Permissions.Marketing.EditEmailTemplates");
        builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => actions =>
        {
            actions.OpenComponent<HxTooltip>(0);
            actions.AddComponentParameter(1, "Text", "Edit this campaign");
            actions.AddAttribute(2, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(0);
                icon.AddComponentParameter(1, "Icon", BootstrapIcon.PencilFill);
                icon.AddComponentParameter(2, "style", "cursor: pointer;margin-left: 10px;");
                // The lambda captures this row's model, so each icon acts on its own campaign's
                // Id.
                icon.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => EditTemplate(model.Id)));
                icon.CloseComponent();
            }));
            actions.CloseComponent();

            actions.OpenComponent<HxTooltip>(3);
            actions.AddComponentParameter(4, "Text", "Delete this campaign");
            actions.AddAttribute(5, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(0);
                icon.AddComponentParameter(1, "Icon", BootstrapIcon.Trash);
                icon.AddComponentParameter(2, "style", "cursor: pointer;margin-left: 10px;");
                // Delete goes through the confirmation dialog in DeleteTemplate before any API
                // call is made.
                icon.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => DeleteTemplate(model.Id)));
                icon.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => actions =>
        {
            actions.OpenComponent<HxTooltip>(0);
            actions.AddComponentParameter(1, "Text", "You don't have the required permission to edit email campaigns.");
            actions.AddAttribute(2, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(0);
                icon.AddComponentParameter(1, "Icon", BootstrapIcon.PencilFill);
                icon.AddComponentParameter(2, "style", "margin-left: 10px;opacity:50%;");
                icon.CloseComponent();
            }));
            actions.CloseComponent();

            actions.OpenComponent<HxTooltip>(3);
            actions.AddComponentParameter(4, "Text", "You don't have the required permission to delete email campaigns.");
            actions.AddAttribute(5, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(0);
                icon.AddComponentParameter(1, "Icon", BootstrapIcon.Trash);
                icon.AddComponentParameter(2, "style", "margin-left: 10px;opacity:50%;");
                icon.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Supplies InteractiveWebAssemblyRenderMode with prerendering turned off, so
    /// OnInitializedAsync and the data fetch run only in the browser, never during a server
    /// prerender.
    /// </summary>
    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }

}
