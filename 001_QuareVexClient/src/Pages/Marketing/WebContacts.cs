/*
 * Shows a Blazor WebAssembly page that lists web contacts in a Telerik grid, filters them, lets
 * the user change a contact's status in place, and opens an offcanvas to add, edit or delete
 * contacts. LoadWebContacts is the single reload path: first render, filter changes, deletes and
 * the offcanvas callbacks all run it. It fetches the status list and the filtered contacts at the
 * same time, then re-renders. The render tree is written by hand with fixed sequence numbers. Each
 * section is wrapped in an AuthorizeView policy, so users without permission see disabled controls
 * or are sent away.
 */
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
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
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Marketing;
using QuareVex.Shared.Models.WebContacts;
using Telerik.Blazor;
using Telerik.Blazor.Components;


namespace QuareVex.Client.Pages.Marketing;

/// <summary>
/// Users who fail the page's view policy are not rejected here; BuildRenderTree redirects them to
/// the root instead.
/// </summary>
[Route("/marketing/webcontacts")]
[Layout(typeof(MainLayout))]
[WebContacts.InteractiveWebAssemblyNoPrerender]
public class WebContacts : ComponentBase
{
    [Inject]
    private IHxMessageBoxService MessageBoxService { get; set; } = null!;
    
    [Inject]
    private IHxMessengerService MessengerService { get; set; } = null!;
    
    /// <summary>
    /// Every contact and status request goes through this service; MessageBoxService asks for
    /// confirmation and MessengerService shows success and error toasts.
    /// </summary>
    [Inject]
    private MarketingService MarketingService { get; set; } = null!;
    
    [Inject]
    StateContainer StateContainer { get; set; } = null!;
    
    [Inject]
    private IAuthorizationService AuthService { get; set; } = null!;
    
    /// <summary>
    /// Starts as true so that the loader covers the grid on the first render, before any data has
    /// arrived; LoadWebContacts sets it back to true on each reload.
    /// </summary>
    private bool _initialLoad = true;
    
    /// <summary>
    /// Stays null until the first fetch completes, and the grid receives that null as its Data.
    /// UpdateContact replaces the whole list with a new one rather than changing it in place.
    /// </summary>
    private List<WebContactViewModel>? _webContacts;
    
    private TelerikGrid<WebContactViewModel>? _grid;
    
    /// <summary>
    /// Holds the search text and the inactive flag. It is sent unchanged to GetWebContacts, so the
    /// server does the filtering, not the grid.
    /// </summary>
    private WebContactFilterModel Filter = new();


    /// <summary>
    /// Fills the status dropdown shown while a Status cell is being edited; it is reloaded together
    /// with the contacts.
    /// </summary>
    private IEnumerable<DropdownItem>? _contactStatuses;

    /// <summary>
    /// Set by the reference capture in RenderPage; AddEditAsync needs that render to have run
    /// before it is called.
    /// </summary>
    private EditWebContactOffcanvas? _editOffcanvas;

    /// <summary>
    /// Raw CSS written into the page by AddMarkupContent. It defines the custom-ellipsis truncation
    /// and sets every offcanvas size variant to 90% of the viewport height.
    /// </summary>
    private const string PageStyles = "<style>\r\n                div.custom-ellipsis,\r\n                /* OnCellRender */\r\n                .k-grid td.custom-ellipsis,\r\n                /* OnRowRender */\r\n                .k-grid tr.custom-ellipsis .k-table-td {\r\n                    overflow: hidden;\r\n                    text-overflow: ellipsis;\r\n                    white-space: nowrap;\r\n                }\r\n\r\n                .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {\r\n                    --bs-offcanvas-height: 90vh !important;\r\n                }\r\n\r\n            </style>\r\n            ";
    
    protected override async Task OnInitializedAsync()
    {
        // The await returns control to the renderer, so the first render shows the loader while
        // the data is still loading.
        await LoadWebContacts();
        
    }
    
    private async Task LoadWebContacts()
    {
        _initialLoad = true;
        
        // Both requests run at the same time and write to different fields, so their order does
        // not matter; the loader flag clears only when both have finished.
        await Task.WhenAll(
            LoadContactStatuses(), InitializeWebContacts());
        
        _initialLoad = false;
        
        // Needed when the reload was started by Task.Run from a filter setter: that event handler
        // has already returned, so without this call the new rows would not be rendered.
        StateHasChanged();
    }
    

    private async Task LoadContactStatuses()
    {
        _contactStatuses = await MarketingService.GetWebContactStatusSelectors();
    }
    
    private async Task InitializeWebContacts()
    {
        _webContacts = await MarketingService.GetWebContacts(Filter);
    }

    /// <summary>
    /// Passes the id through to the offcanvas. The New Contact button sends null and a row's pencil
    /// icon sends that row's Id; when the offcanvas saves or deletes, its callbacks run
    /// LoadWebContacts.
    /// </summary>
    private async Task AddEditAsync(string? contactId = null)
    {
        await _editOffcanvas!.AddEditAsync(contactId);
    }

    private async Task DeleteAsync(string contactId)
    {
        // Nothing is sent unless the user confirms the dialog.
        if (await MessageBoxService.ConfirmAsync("Are you sure you want to delete this web contact?"))
        {
            HttpResponseMessage response = await MarketingService.DeleteWebContact(contactId);
            // Any status other than 200 counts as a failure, including other 2xx codes such as
            // 204.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                MessengerService.AddError("Error deleting web contact");
            }
            else
            {
                MessengerService.AddInformation("Successfully deleted web contact");
                // Reloads the whole filtered list from the server instead of removing the row
                // locally, so the grid matches the server's state.
                await LoadWebContacts();
            }
        }
    }
    
    /// <summary>
    /// The grid's in-cell OnUpdate handler. By the time it runs, the status dropdown has already
    /// written the new StatusId into args.Item.
    /// </summary>
    private async Task UpdateContact(GridCommandEventArgs args)
    {
    	WebContactViewModel model = (WebContactViewModel)args.Item;
    
        	// Only the row model is sent; the Status column is the only editable field, so in
        	// practice only the status changes.
        	HttpResponseMessage response = await MarketingService.UpdateWebContactStatus(model);
        	if (response.StatusCode != HttpStatusCode.OK)
        	{
        		MessengerService.AddError("Error updating story");
        		return;
        	}
        	else
        	{
        		// The server's response body becomes the new row. If it deserializes to null, the
        		// list is left as it was, but the grid is still re-rendered below.
        		WebContactViewModel? newModel = await response.Content.ReadFromJsonAsync<WebContactViewModel>();
        		if (newModel is not null)
        		{
        			// Replaces the row with the same Id. For example, if contact X changes from
        			// New to Contacted, the old X is removed and the returned X is added at the
        			// end.
        			_webContacts?.Remove(_webContacts!.FirstOrDefault(c => c.Id == model.Id)!);
        			_webContacts?.Add(newModel);
        			// Sorts newest first by DateCreatedUtc, which puts the appended row back in
        			// its date position. ToList creates a new list, so the grid's Data parameter
        			// gets a new reference.
        			_webContacts = _webContacts?.OrderByDescending(c => c.DateCreatedUtc).ToList();
        		}
        	}
        	StateHasChanged();
    }
    
    /// <summary>
    /// Bound to the search box. A null SearchText reads as an empty string, so the input never
    /// receives null.
    /// </summary>
    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            // The setter cannot await, so the reload is started without being awaited;
            // LoadWebContacts re-renders once it finishes.
            Task.Run(OnFilter);
        }
    }

    /// <summary>
    /// Bound to the Show Inactive checkbox. Each toggle writes the flag into Filter and starts a
    /// reload, the same way SearchText does.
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
    
    private async Task OnFilter()
    {
        await LoadWebContacts();
    }

    public void ClearFilter()
    {
        // A new Filter resets both SearchText and ShowInactive to their defaults, because both
        // properties read from this object.
        Filter = new();
        Task.Run(OnFilter);
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders. The
    /// gaps, such as 4 followed by 213, leave room for the numbers used inside the nested
    /// fragments; new frames need numbers that are unique and stable.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            layout.AddComponentParameter(3, "Policy", "Permissions.Clients.ViewList");
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderPage));
            // Users who fail Permissions.Clients.ViewList see only a RedirectTo component that
            // sends them to the root URL.
            layout.AddAttribute(213, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirect =>
            {
                redirect.OpenComponent<RedirectTo>(214);
                redirect.AddComponentParameter(215, "Url", "/");
                redirect.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The offcanvas is rendered after the card, outside it, so it exists as soon as the page
    /// renders. Both of its callbacks point to LoadWebContacts, so saving or deleting there
    /// refreshes the grid.
    /// </summary>
    private void RenderPage(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(5, PageStyles);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-md");
        builder.OpenComponent<HxCard>(10);
        builder.AddAttribute(11, "HeaderTemplate", (RenderFragment)RenderHeader);
        builder.AddAttribute(34, "BodyTemplate", (RenderFragment)RenderBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(208, "\r\n            ");
        builder.OpenComponent<EditWebContactOffcanvas>(209);
        builder.AddComponentParameter(210, "ContactSaved", EventCallback.Factory.Create(this, new Func<Task>(LoadWebContacts)));
        builder.AddComponentParameter(211, "ContactDeleted", EventCallback.Factory.Create(this, new Func<Task>(LoadWebContacts)));
        // This is how _editOffcanvas gets its value; AddEditAsync relies on it.
        builder.AddComponentReferenceCapture(212, value => _editOffcanvas = (EditWebContactOffcanvas)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The header's New Contact button is enabled only for Permissions.Clients.EditDetails. Other
    /// users see the same button disabled, inside a tooltip that explains why.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex w-100 justify-content-between");
        builder.AddMarkupContent(14, "<h5>Web Contacts</h5>\r\n\r\n                                ");
        builder.OpenComponent<AuthorizeView>(15);
        builder.AddComponentParameter(16, "Policy", "Permissions.Clients.EditDetails");
        builder.AddAttribute(17, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => button =>
        {
            button.OpenComponent<HxButton>(18);
            button.AddComponentParameter(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditAsync()));
            button.AddComponentParameter(20, "Color", (ThemeColor?)ThemeColor.Primary);
            button.AddComponentParameter(21, "Size", (ButtonSize?)ButtonSize.Small);
            button.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(23, "New Contact")));
            button.CloseComponent();
        }));
        builder.AddAttribute(24, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(25);
            tooltip.AddComponentParameter(26, "Text", "You don't have the required permission to edit web contacts.");
            tooltip.AddAttribute(27, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<HxButton>(28);
                button.AddComponentParameter(29, "Enabled", (bool?)false);
                button.AddComponentParameter(30, "Color", (ThemeColor?)ThemeColor.Primary);
                button.AddComponentParameter(31, "Size", (ButtonSize?)ButtonSize.Small);
                button.AddAttribute(32, "ChildContent", (RenderFragment)(content => content.AddContent(33, "New Contact")));
                button.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the search box, the Show Inactive checkbox, the Clear button, the loader and the
    /// grid. Both filter inputs write through the properties that start a reload.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "row gy-2");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "col-md-8");
        builder.OpenComponent<HxInputText>(39);
        builder.AddComponentParameter(40, "Placeholder", "Search");
        // OnChange updates the value only when the input is committed, such as on blur or Enter,
        // so a server reload happens once per committed search, not on every keystroke.
        builder.AddComponentParameter(41, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(42, "Value", SearchText);
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        builder.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(45, "\r\n                                ");
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "col-md-4");
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxCheckbox>(50);
        builder.AddComponentParameter(51, "CssClass", "me-4");
        builder.AddComponentParameter(52, "Text", "Show Inactive");
        builder.AddComponentParameter(53, "Value", ShowInactive);
        builder.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
        builder.AddComponentParameter(55, "ValueExpression", (Expression<Func<bool>>)(() => ShowInactive));
        builder.CloseComponent();
        builder.AddMarkupContent(56, "\r\n                                        ");
        builder.OpenComponent<HxButton>(57);
        builder.AddComponentParameter(58, "Text", "Clear");
        builder.AddComponentParameter(59, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(60, "Outline", (bool?)true);
        builder.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ClearFilter)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(62, "\r\n                            ");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "row");
        builder.AddAttribute(65, "style", "margin-top: 20px");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "col-md");
        builder.OpenComponent<TelerikLoaderContainer>(68);
        // Bound to _initialLoad, so the loader shows during the first load and on later reloads
        // while the flag is true.
        builder.AddComponentParameter(69, "Visible", _initialLoad);
        builder.AddComponentParameter(70, "Text", "Please wait...");
        builder.CloseComponent();
        builder.AddMarkupContent(71, "\r\n                                    ");
        builder.OpenComponent<TelerikGrid<WebContactViewModel>>(72);
        builder.AddComponentParameter(73, "Height", "calc(100vh - 190px)");
        builder.AddComponentParameter(74, "Sortable", true);
        builder.AddComponentParameter(75, "Pageable", true);
        builder.AddComponentParameter(76, "Groupable", true);
        // Sorting, paging at 25 rows, grouping and the filter menu all work on the rows already
        // loaded. The server only applies the search text and the inactive flag.
        builder.AddComponentParameter(77, "PageSize", 25);
        builder.AddComponentParameter(78, "Data", (IEnumerable<WebContactViewModel>?)_webContacts);
        // In-cell editing sends changes to UpdateContact. Every column except Status is marked
        // non-editable, so only the Status cell opens an editor.
        builder.AddComponentParameter(79, "EditMode", GridEditMode.Incell);
        builder.AddComponentParameter(80, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateContact));
        builder.AddComponentParameter(81, "OnRowRender", new Action<GridRowRenderEventArgs>(row => row.Class = "row-hover"));
        builder.AddComponentParameter(82, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(83, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(84, "GridColumns", (RenderFragment)RenderGridColumns);
        // Expanding a row shows that contact's Message in a card beneath it.
        builder.AddAttribute(198, "DetailTemplate", (RenderFragment<WebContactViewModel>)(model => detail =>
        {
            detail.OpenElement(199, "div");
            detail.AddAttribute(200, "class", "row m-2");
            detail.OpenElement(201, "div");
            detail.AddAttribute(202, "class", "col-md-12");
            detail.OpenComponent<HxCard>(203);
            detail.AddAttribute(204, "BodyTemplate", (RenderFragment)(card =>
            {
                card.OpenElement(205, "span");
                card.AddContent(206, model.Message);
                card.CloseElement();
            }));
            detail.CloseComponent();
            detail.CloseElement();
            detail.CloseElement();
        }));
        builder.AddComponentReferenceCapture(207, value => _grid = (TelerikGrid<WebContactViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Seven columns: Date, Last Name, First Name, Email, Phone, the editable Status column, and a
    /// non-editable Actions column.
    /// </summary>
    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(85);
        builder.AddComponentParameter(86, "Field", "DateCreatedUtc");
        builder.AddComponentParameter(87, "Title", "Date");
        builder.AddComponentParameter(88, "Width", "180px");
        // Shows only the month, day and year; the time in DateCreatedUtc is not displayed.
        builder.AddComponentParameter(89, "DisplayFormat", "{0:MM/dd/yyyy}");
        builder.AddComponentParameter(90, "Editable", false);
        builder.CloseComponent();
        builder.AddMarkupContent(91, "\r\n                                            ");
        builder.OpenComponent<GridColumn>(92);
        builder.AddComponentParameter(93, "Field", "LastName");
        builder.AddComponentParameter(94, "Title", "Last Name");
        builder.AddComponentParameter(95, "Width", "180px");
        builder.AddComponentParameter(96, "Editable", false);
        builder.CloseComponent();
        builder.AddMarkupContent(97, "\r\n                                            ");
        builder.OpenComponent<GridColumn>(98);
        builder.AddComponentParameter(99, "Field", "FirstName");
        builder.AddComponentParameter(100, "Title", "First Name");
        builder.AddComponentParameter(101, "Width", "180px");
        builder.AddComponentParameter(102, "Editable", false);
        builder.CloseComponent();
        builder.AddMarkupContent(103, "\r\n                                            ");
        builder.OpenComponent<GridColumn>(104);
        builder.AddComponentParameter(105, "Field", "Email");
        builder.AddComponentParameter(106, "Title", "Email");
        builder.AddComponentParameter(107, "Width", "300px");
        builder.AddComponentParameter(108, "Editable", false);
        builder.CloseComponent();
        builder.AddMarkupContent(109, "\r\n                                            ");
        builder.OpenComponent<GridColumn>(110);
        builder.AddComponentParameter(111, "Field", "Phone");
        builder.AddComponentParameter(112, "Title", "Phone");
        builder.AddComponentParameter(113, "Width", "140px");
        builder.AddComponentParameter(114, "Editable", false);
        builder.CloseComponent();
        builder.AddMarkupContent(115, "\r\n                                            ");
        builder.OpenComponent<GridColumn>(116);
        builder.AddComponentParameter(117, "Field", "StatusId");
        builder.AddComponentParameter(118, "Title", "Status");
        builder.AddComponentParameter(119, "Width", "140px");
        builder.AddAttribute(120, "Template", (RenderFragment<object>)(context => status => RenderStatus(status, context)));
        // While a Status cell is being edited, the dropdown lists _contactStatuses, using Name as
        // the text and Value as the value. Picking one writes the value straight into the row's
        // StatusId, which UpdateContact then sends.
        builder.AddAttribute(145, "EditorTemplate", (RenderFragment<object>)(context => editor =>
        {
            WebContactViewModel model = (context as WebContactViewModel)!;
            editor.OpenComponent<TelerikDropDownList<DropdownItem, string>>(146);
            editor.AddComponentParameter(147, "Data", _contactStatuses);
            editor.AddComponentParameter(148, "Width", "100%");
            editor.AddComponentParameter(149, "TextField", "Name");
            editor.AddComponentParameter(150, "ValueField", "Value");
            editor.AddComponentParameter(151, "Value", model.StatusId);
            editor.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.StatusId = value));
            editor.AddComponentParameter(153, "ValueExpression", (Expression<Func<string>>)(() => model.StatusId));
            editor.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(154, "\r\n                                            ");
        builder.OpenComponent<GridColumn>(155);
        builder.AddComponentParameter(156, "Width", "200px;");
        builder.AddComponentParameter(157, "Editable", false);
        builder.AddAttribute(158, "HeaderTemplate", (RenderFragment)(header =>
            header.AddMarkupContent(159, "\r\n                                                    Actions\r\n                                                ")));
        builder.AddAttribute(160, "Template", (RenderFragment<object>)(context => actions => RenderActions(actions, context)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each known StatusId gets a colored badge labelled New, Contacted, Follow Up or Closed. Any
    /// other id, or a context that is not a WebContactViewModel, leaves the cell empty.
    /// </summary>
    private static void RenderStatus(RenderTreeBuilder builder, object context)
    {
        if (context is not WebContactViewModel contact)
        {
            return;
        }

        switch (contact.StatusId)
        {
            case "b5e768c4-f6d7-405a-ba3b-ae23832bb5ce":
                RenderStatusBadge(builder, 121, ThemeColor.Success, "New");
                break;
            case "572263ba-8e1d-4f42-a848-187fbf456cdd":
                RenderStatusBadge(builder, 127, ThemeColor.Primary, "Contacted");
                break;
            case "62d88912-eaea-4705-8269-2ce420c50467":
                RenderStatusBadge(builder, 133, ThemeColor.Info, "Follow Up");
                break;
            case "c860c4b3-f01c-4059-ac09-bec5e44c6065":
                RenderStatusBadge(builder, 139, ThemeColor.Secondary, "Closed");
                break;
        }
    }

    /// <summary>
    /// Uses six sequence numbers, from sequence to sequence + 5. The callers start at 121, 127, 133
    /// and 139, so their ranges (121 to 126, 127 to 132, and so on) do not overlap, and the last
    /// ends at 144, just below the editor template's 145.
    /// </summary>
    private static void RenderStatusBadge(RenderTreeBuilder builder, int sequence, ThemeColor color, string text)
    {
        builder.OpenComponent<HxBadge>(sequence);
        builder.AddComponentParameter(sequence + 1, "Type", (BadgeType?)BadgeType.RoundedPill);
        builder.AddComponentParameter(sequence + 2, "Color", (ThemeColor?)color);
        builder.AddComponentParameter(sequence + 3, "CssClass", "w-100");
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 5, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both the pencil and trash icons are shown only to users with
    /// Permissions.Marketing.EditWebContacts. Other users see dimmed icons with no click handler
    /// and a tooltip explaining the missing permission.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder, object context)
    {
        if (context is not WebContactViewModel model)
        {
            return;
        }

        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "hover-target");
        builder.OpenComponent<AuthorizeView>(163);
        builder.AddComponentParameter(164, "Policy", "Permissions.Marketing.EditWebContacts");
        builder.AddAttribute(165, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(166);
            tooltip.AddComponentParameter(167, "Text", "Edit this web contact");
            tooltip.AddAttribute(168, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(169);
                icon.AddComponentParameter(170, "Icon", (IconBase)BootstrapIcon.PencilFill);
                icon.AddComponentParameter(171, "style", "cursor: pointer;margin-left: 10px;");
                // Opens the offcanvas for this row's Id.
                icon.AddComponentParameter(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditAsync(model.Id)));
                icon.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        builder.AddAttribute(173, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(174);
            tooltip.AddComponentParameter(175, "Text", "You don't have the required permission to edit web contacts.");
            tooltip.AddAttribute(176, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(177);
                icon.AddComponentParameter(178, "Icon", (IconBase)BootstrapIcon.PencilFill);
                icon.AddComponentParameter(179, "style", "margin-left: 10px;opacity:50%;");
                icon.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(180, "\r\n\r\n\r\n                                                                ");
        builder.OpenComponent<AuthorizeView>(181);
        builder.AddComponentParameter(182, "Policy", "Permissions.Marketing.EditWebContacts");
        builder.AddAttribute(183, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(184);
            tooltip.AddComponentParameter(185, "Text", "Delete web contacts");
            tooltip.AddAttribute(186, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(187);
                icon.AddComponentParameter(188, "Icon", (IconBase)BootstrapIcon.TrashFill);
                icon.AddComponentParameter(189, "style", "cursor: pointer;margin-left: 10px;");
                // Asks for confirmation, then deletes this row's contact by Id and reloads the
                // list if the delete succeeds.
                icon.AddComponentParameter(190, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(model.Id)));
                icon.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        builder.AddAttribute(191, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(192);
            tooltip.AddComponentParameter(193, "Text", "You don't have the required permission to delete web contacts.");
            tooltip.AddAttribute(194, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenComponent<HxIcon>(195);
                icon.AddComponentParameter(196, "Icon", (IconBase)BootstrapIcon.TrashFill);
                icon.AddComponentParameter(197, "style", "margin-left: 10px;opacity:50%;");
                icon.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false to the WebAssembly render mode turns off prerendering, so this page
        /// renders only in the browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
