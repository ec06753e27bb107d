/*
 * Renders the user administration page as a hand-written Blazor render tree: a page title, a card
 * with a heading and an Add User button, search and filter controls, and a paged Telerik grid of
 * users, followed by an edit offcanvas. The grid loads its rows through ReadItems. Changing the
 * search text, the Show Inactive box, Clear, or closing the offcanvas ends in OnFilter, which
 * rebinds the grid. The grid and offcanvas instances are captured into _grid and
 * UserEditOffcanvas, and the partial class's event handlers depend on those captures.
 */
using System;
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Users;

public partial class UserGridPage
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildLayoutContent);
        builder.CloseComponent();

        // The offcanvas is rendered beside the layout, not inside it. Its OffcanvasClosed callback
        // goes to OnFilter, so after an add or edit the grid returns to page 1 and reloads, and
        // the changed user appears.
        builder.OpenComponent<UserEditOffcanvas>(2);
        builder.AddAttribute(3, "OffcanvasClosed", EventCallback.Factory.Create(this, OnFilter));
        // UserEditOffcanvas stays null until this first render completes, which is why
        // AddEditAsync and EditUser check for null before using it.
        builder.AddComponentReferenceCapture(4, component => UserEditOffcanvas = (UserEditOffcanvas)component);
        builder.CloseComponent();
    }

    private void BuildLayoutContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnvironmentPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Users - Spark")));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-md");
        builder.OpenComponent<HxCard>(6);
        builder.AddAttribute(7, "HeaderTemplate", (RenderFragment)BuildCardHeader);
        builder.AddAttribute(8, "BodyTemplate", (RenderFragment)BuildCardBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A tenant heading takes precedence over a client heading when both route values are set. Each
    /// branch uses its own sequence numbers (2–4, 5–7, 8) so Blazor's diff can tell the branches
    /// apart when the heading switches.
    /// </summary>
    private void BuildCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        if (TenantId != null)
        {
            builder.OpenElement(2, "h5");
            // _tenant is loaded asynchronously in OnParametersSetAsync, so the null-conditional
            // keeps the first render from failing; until then the heading reads only " Users".
            builder.AddContent(3, _tenant?.Name);
            builder.AddContent(4, " Users");
            builder.CloseElement();
        }
        else if (ClientId != null)
        {
            builder.OpenElement(5, "h5");
            builder.AddContent(6, _client?.Name);
            builder.AddContent(7, " Users");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(8, "<h5>Users</h5>");
        }
        builder.OpenComponent<HxButton>(9);
        builder.AddAttribute(10, "Text", "Add User");
        builder.AddAttribute(11, "Color", ThemeColor.Primary);
        builder.AddAttribute(12, "Size", ButtonSize.Small);
        // AddEditAsync is called with no argument, so userId is null, and the offcanvas opens for
        // a new user in the current tenant or client.
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditAsync()));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row gy-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-8");
        builder.OpenComponent<HxInputText>(4);
        builder.AddAttribute(5, "Placeholder", "Search");
        // With OnChange, the value is committed when the input changes (for example on blur or
        // Enter), not on each keystroke, so a reload runs once per committed search rather than
        // per character.
        builder.AddAttribute(6, "BindEvent", BindEvent.OnChange);
        builder.AddAttribute(7, "Value", SearchText);
        // Assigning SearchText goes through its property setter, which stores the text in Filter
        // and calls OnFilter to rebind the grid.
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "col-md-4");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxCheckbox>(14);
        builder.AddAttribute(15, "CssClass", "me-4");
        builder.AddAttribute(16, "Text", "Show Inactive");
        builder.AddAttribute(17, "Value", ShowInactive);
        // As with search, setting ShowInactive through its setter triggers a grid rebind.
        builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
        builder.AddAttribute(19, "ValueExpression", (Expression<Func<bool>>)(() => ShowInactive));
        builder.CloseComponent();
        builder.OpenComponent<HxButton>(20);
        builder.AddAttribute(21, "Text", "Clear");
        builder.AddAttribute(22, "Color", ThemeColor.Secondary);
        builder.AddAttribute(23, "Outline", true);
        // ClearFilter replaces the whole filter model and rebinds once, which resets the search
        // text and Show Inactive together.
        builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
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
        // The loader shows only until the first ReadItems call finishes and sets _initialLoad to
        // false; later reloads do not show it again.
        builder.AddAttribute(31, "Visible", _initialLoad);
        builder.AddAttribute(32, "Text", "Please wait...");
        builder.CloseComponent();
        builder.OpenComponent<TelerikGrid<UserGridModel>>(33);
        builder.AddAttribute(34, "Height", "calc(100vh - 190px)");
        builder.AddAttribute(35, "Sortable", true);
        builder.AddAttribute(36, "Pageable", true);
        builder.AddAttribute(37, "Groupable", true);
        builder.AddAttribute(38, "PageSize", 25);
        // The grid does not bind to a collection. On each page, sort, filter or group change it
        // calls ReadItems with its DataSourceRequest, and rows come back through args.
        builder.AddAttribute(39, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
        builder.AddAttribute(40, "SelectionMode", GridSelectionMode.None);
        builder.AddAttribute(41, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(42, "GridColumns", (RenderFragment)BuildGridColumns);
        // OnFilter uses this captured grid reference to reset the page and call Rebind.
        builder.AddComponentReferenceCapture(43, component => _grid = (TelerikGrid<UserGridModel>)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Field", nameof(UserGridModel.FirstName));
        builder.AddAttribute(2, "Title", "First Name");
        builder.AddAttribute(3, "Width", "140px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(4);
        builder.AddAttribute(5, "Field", nameof(UserGridModel.LastName));
        builder.AddAttribute(6, "Title", "Last Name");
        builder.AddAttribute(7, "Width", "140px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(8);
        builder.AddAttribute(9, "Field", nameof(UserGridModel.Email));
        builder.AddAttribute(10, "Title", "Email");
        builder.AddAttribute(11, "Width", "300px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(12);
        builder.AddAttribute(13, "Field", nameof(UserGridModel.PhoneNumber));
        builder.AddAttribute(14, "Title", "Phone");
        builder.AddAttribute(15, "Width", "120px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(16);
        builder.AddAttribute(17, "Field", nameof(UserGridModel.AccountTypes));
        builder.AddAttribute(18, "Title", "Type");
        builder.AddAttribute(19, "Width", "140px");
        // Telerik passes the row item as object, so the template casts it back to UserGridModel.
        builder.AddAttribute(20, "Template", (RenderFragment<object>)(context => cell =>
        {
            cell.OpenElement(0, "div");
            // The account types become one comma-separated string; for example ["Admin", "Staff"]
            // shows as "Admin, Staff".
            cell.AddContent(1, string.Join(", ", ((UserGridModel)context).AccountTypes));
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(21);
        builder.AddAttribute(22, "Field", nameof(UserGridModel.IsActive));
        builder.AddAttribute(23, "Title", "Active");
        builder.AddAttribute(24, "TextAlign", ColumnTextAlign.Center);
        builder.AddAttribute(25, "Width", "140px");
        builder.AddAttribute(26, "Template", (RenderFragment<object>)(context => cell =>
        {
            if (((UserGridModel)context).IsActive)
            {
                cell.OpenComponent<HxBadge>(0);
                cell.AddAttribute(1, "Type", BadgeType.RoundedPill);
                cell.AddAttribute(2, "CssClass", "w-100");
                cell.AddAttribute(3, "Color", ThemeColor.Success);
                cell.AddAttribute(4, "ChildContent", (RenderFragment)(badge => badge.AddContent(0, "Active")));
                cell.CloseComponent();
            }
            else
            {
                // The inactive badge uses different sequence numbers from the active one (5–9
                // against 0–4), so a row changing state is diffed as a different badge.
                cell.OpenComponent<HxBadge>(5);
                cell.AddAttribute(6, "Type", BadgeType.RoundedPill);
                cell.AddAttribute(7, "CssClass", "w-100");
                cell.AddAttribute(8, "Color", ThemeColor.Danger);
                cell.AddAttribute(9, "ChildContent", (RenderFragment)(badge => badge.AddContent(0, "Inactive")));
                cell.CloseComponent();
            }
        }));
        builder.CloseComponent();

        // This column has no Field, so the column itself is not bound to a data member and is
        // given only a title, width and template.
        builder.OpenComponent<GridColumn>(27);
        builder.AddAttribute(28, "Title", "Actions");
        builder.AddAttribute(29, "Width", "100px");
        builder.AddAttribute(30, "Template", (RenderFragment<object>)(context => cell =>
        {
            // The pattern match renders an empty cell for any context that is not a UserGridModel,
            // such as a non-item context.
            if (context is UserGridModel model)
            {
                cell.OpenComponent<HxTooltip>(0);
                cell.AddAttribute(1, "Text", "Edit this user");
                cell.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(0);
                    tooltip.AddAttribute(1, "Icon", BootstrapIcon.PencilFill);
                    tooltip.AddAttribute(2, "style", "cursor: pointer;margin-left: 10px;");
                    // Each icon's lambda captures its own row's model, so clicking it opens that
                    // user in the offcanvas.
                    tooltip.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => EditUser(model)));
                    tooltip.CloseComponent();
                }));
                cell.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
