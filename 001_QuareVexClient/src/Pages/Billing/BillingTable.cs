/*
 * Renders a billing page for users who pass the Billing view policy: stories appear in an editable
 * grid, grouped by client and project, with hour totals per group. One filter model holds the
 * sprint, the status and a billable-only switch. Each of the three bound properties writes into
 * that model and reloads the stories from BillablesService. Initialisation sets the current sprint
 * and a default status, then loads the sprint list, the status list and the stories together, and
 * grouping is applied once the grid first exists. In-cell edits are saved to the server and
 * followed by a quiet reload, and the story and ticket offcanvas editors reload the list when they
 * save. Media queries track screen width and switch which story-name column is visible.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Billing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
#nullable restore
using System.Net.Http;

#nullable disable
#nullable restore
using System.Text.Json;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Authorization;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.Authorization;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.Forms;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.Routing;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.Web;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.Web.Virtualization;

#nullable disable
#nullable restore
using Microsoft.JSInterop;

#nullable disable
#nullable restore

#nullable disable
#nullable restore
using System.Web;

#nullable disable
#nullable restore
using System.Text.Encodings.Web;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.WebAssembly.Http;

#nullable disable
#nullable restore
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

#nullable disable
#nullable restore
using System.ComponentModel;

#nullable disable
#nullable restore
using Havit.Blazor.Components.Web;

#nullable disable
#nullable restore
using Havit.Blazor.Components.Web.Bootstrap;

#nullable disable
#nullable restore
using Telerik.Blazor.Components;

#nullable disable
#nullable restore

#nullable disable
#nullable restore

#nullable disable
#nullable restore

#nullable disable
#nullable restore
using Telerik.Blazor.Components.Editor;

#nullable disable
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
#nullable restore
using Havit.Blazor.Components.Web.Bootstrap;

#nullable disable
    using Microsoft.AspNetCore.Components;
#nullable restore
using Telerik.Blazor.Components;

#nullable disable
    using Telerik.Blazor.Components;
    using Telerik.Blazor;
    using Telerik.DataSource;
#nullable restore
using QuareVex.Client.Pages.Tickets;

#nullable disable
    using System.Net;
    using QuareVex.Shared.Extensions;
#nullable restore
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

#nullable disable
    using QuareVex.Client.Services;
    using QuareVex.Shared.Models.Generic;
    using Microsoft.AspNetCore.SignalR.Client;
#nullable restore
using QuareVex.Client.Pages.Projects;

#nullable disable
#nullable restore
using QuareVex.Client.Services.Api.Sprints;

#nullable disable
#nullable restore
using QuareVex.Client.Services.Api.Projects;

#nullable disable
#nullable restore
using QuareVex.Client.Services.Api.Clients;

#nullable disable
#nullable restore
using QuareVex.Client.Services.Api.Billables;

#nullable disable
    using QuareVex.Shared.Models.Billables;
#nullable restore
using QuareVex.Client.Services.Api.Tickets;

#nullable disable
#nullable restore
using QuareVex.Shared.Entities;

#nullable disable
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/billing/table")]
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::QuareVex.Client.Layouts.MainLayout))]
    [BillingTable.__PrivateComponentRenderModeAttribute]
    public partial class BillingTable : Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the page as a render tree. The integer first argument of each builder call is the
        /// sequence number Blazor uses to diff one render against the next, so each must stay fixed
        /// and unique within this method. Every Open call needs its matching Close in the same
        /// order, or the tree is malformed.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Everything on the page, including the media queries further down, sits inside
            // TelerikLayout as its child content.
            __builder.OpenComponent<global::QuareVex.Client.Layouts.TelerikLayout>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(2);
                // Only users who satisfy the "Permissions.Billing.View" policy get the Authorized
                // content: filters, grid and both offcanvas editors. Anyone else gets the
                // NotAuthorized fragment below.
                __builder2.AddComponentParameter(3, "Policy", "Permissions.Billing.View");
                __builder2.AddAttribute(4, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((authContext) => (__builder3) => {
                    __builder3.OpenElement(5, "div");
                    __builder3.AddAttribute(6, "class", "row");
                    __builder3.OpenElement(7, "div");
                    __builder3.AddAttribute(8, "class", "col-md");
                    __builder3.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxCard>(9);
                    // The card's header holds fixed text. Its body holds a row of filter controls
                    // followed by a row containing the loader and the grid.
                    __builder3.AddAttribute(10, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(11, "\r\n                            Billing Table\r\n                        ");
                    }
                    ));
                    __builder3.AddAttribute(12, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenElement(13, "div");
                        __builder4.AddAttribute(14, "class", "row mb-2");
                        __builder4.OpenElement(15, "div");
                        __builder4.AddAttribute(16, "class", "col-md-3");
                        // Sprint filter. Its Data is _sprints, which stays null until LoadSprints
                        // returns, so NullDataText shows in the meantime. AutoSort is off, so
                        // options keep the order the service returned.
                        __builder4.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxSelect<string, DropdownItem>>(17);
                        __builder4.AddComponentParameter(18, "Label", "Sprint");
                        __builder4.AddComponentParameter(19, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<QuareVex.Shared.Models.Generic.DropdownItem>>(_sprints));
                        __builder4.AddComponentParameter(20, "AutoSort", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                        __builder4.AddComponentParameter(21, "TextSelector", (global::System.Func<QuareVex.Shared.Models.Generic.DropdownItem, string>)((DropdownItem p) => p.Name));
                        __builder4.AddComponentParameter(22, "ValueSelector", (global::System.Func<QuareVex.Shared.Models.Generic.DropdownItem, string>)((DropdownItem p) => p.Value));
                        __builder4.AddComponentParameter(23, "Nullable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool?>(true));
                        __builder4.AddComponentParameter(24, "NullText", "Select...");
                        __builder4.AddComponentParameter(25, "NullDataText", "Loading...");
                        __builder4.AddComponentParameter(26, "LabelCssClass", "small text-muted");
                        // Value and ValueChanged go through the SprintId property rather than a
                        // field. Its setter updates _filterModel and reloads stories, so every
                        // selection triggers a fetch.
                        __builder4.AddComponentParameter(27, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SprintId));
                        __builder4.AddComponentParameter(28, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SprintId = __value, SprintId))));
                        __builder4.AddComponentParameter(29, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => SprintId));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(30, "\r\n                                ");
                        __builder4.OpenElement(31, "div");
                        __builder4.AddAttribute(32, "class", "col-md-3");
                        // Status filter. Because it is Nullable, choosing "All Statuses..." sets
                        // StoryStatusId to null, which is passed to the service as the status
                        // filter value.
                        __builder4.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxSelect<string, DropdownItem>>(33);
                        __builder4.AddComponentParameter(34, "Label", "Status");
                        __builder4.AddComponentParameter(35, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<QuareVex.Shared.Models.Generic.DropdownItem>>(_storyStatuses));
                        __builder4.AddComponentParameter(36, "AutoSort", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                        __builder4.AddComponentParameter(37, "TextSelector", (global::System.Func<QuareVex.Shared.Models.Generic.DropdownItem, string>)((DropdownItem p) => p.Name));
                        __builder4.AddComponentParameter(38, "ValueSelector", (global::System.Func<QuareVex.Shared.Models.Generic.DropdownItem, string>)((DropdownItem p) => p.Value));
                        __builder4.AddComponentParameter(39, "Nullable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool?>(true));
                        __builder4.AddComponentParameter(40, "NullText", "All Statuses...");
                        __builder4.AddComponentParameter(41, "NullDataText", "Loading...");
                        __builder4.AddComponentParameter(42, "LabelCssClass", "text-muted small");
                        __builder4.AddComponentParameter(43, "InputCssClass", "");
                        __builder4.AddComponentParameter(44, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(StoryStatusId));
                        __builder4.AddComponentParameter(45, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => StoryStatusId = __value, StoryStatusId))));
                        __builder4.AddComponentParameter(46, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => StoryStatusId));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(47, "\r\n                                ");
                        __builder4.OpenElement(48, "div");
                        __builder4.AddAttribute(49, "class", "col-md-3");
                        // The switch binds through OnlyBillableStories. Each toggle writes the
                        // flag into _filterModel and reloads the list, the same as the two
                        // selectors.
                        __builder4.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxSwitch>(50);
                        __builder4.AddComponentParameter(51, "Label", "Only Billable Stories");
                        __builder4.AddComponentParameter(52, "LabelCssClass", "text-muted small");
                        __builder4.AddComponentParameter(53, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(OnlyBillableStories));
                        __builder4.AddComponentParameter(54, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => OnlyBillableStories = __value, OnlyBillableStories))));
                        __builder4.AddComponentParameter(55, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<bool>>>(() => OnlyBillableStories));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        // An empty fourth column completes the row of four col-md-3 cells.
                        __builder4.AddMarkupContent(56, "\r\n                                <div class=\"col-md-3\"></div>");
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(57, "\r\n                            ");
                        __builder4.OpenElement(58, "div");
                        __builder4.AddAttribute(59, "class", "row mb-2");
                        __builder4.OpenElement(60, "div");
                        __builder4.AddAttribute(61, "class", "col-md");
                        // The loader shows while _isLoading is true. LoadStories sets the flag
                        // only when asked to, so reloads after in-cell edits don't show it.
                        __builder4.OpenComponent<Telerik.Blazor.Components.TelerikLoaderContainer>(62);
                        __builder4.AddComponentParameter(63, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_isLoading));
                        __builder4.AddComponentParameter(64, "Text", "Loading...");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(65, "\r\n                                    ");
                        // Grid of BillingTableStoryEditModel rows with sorting, 25-row paging,
                        // user grouping and filter menus. Row selection is turned off, so clicks
                        // act only through the templates' links and icons.
                        __builder4.OpenComponent<Telerik.Blazor.Components.TelerikGrid<QuareVex.Shared.Models.Billables.BillingTableStoryEditModel>>(66);
                        __builder4.AddComponentParameter(67, "Height", "calc(100vh - 200px)");
                        __builder4.AddComponentParameter(68, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder4.AddComponentParameter(69, "Pageable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder4.AddComponentParameter(70, "Groupable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder4.AddComponentParameter(71, "PageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(25));
                        // Bound to _storyModels. Each load replaces the whole list rather than
                        // patching rows.
                        __builder4.AddComponentParameter(72, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<QuareVex.Shared.Models.Billables.BillingTableStoryEditModel>>(_storyModels));
                        // Every row gets the same "row-hover" class; the choice doesn't depend on
                        // the row's data.
                        __builder4.AddComponentParameter(73, "OnRowRender", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Action<Telerik.Blazor.Components.GridRowRenderEventArgs>>(obj => {
                            obj.Class = "row-hover";
                        }));
                        __builder4.AddComponentParameter(74, "SelectionMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridSelectionMode>(GridSelectionMode.None));
                        // Incell editing lets the user edit any column not marked Editable=false.
                        // Here that leaves the narrow-screen Title column and the Dev Est and PO
                        // Est hour columns. The committed edit reaches UpdateItem through
                        // OnUpdate.
                        __builder4.AddComponentParameter(75, "EditMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridEditMode>(GridEditMode.Incell));
                        __builder4.AddComponentParameter(76, "OnUpdate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridCommandEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridCommandEventArgs>(this, UpdateItem)));
                        __builder4.AddComponentParameter(77, "FilterMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridFilterMode>(GridFilterMode.FilterMenu));
                        // Sums for EstimatedHours and BillableHours. These make context.Sum
                        // available in the two hour columns' group footers. A column whose field
                        // is missing here would have no Sum to show.
                        __builder4.AddAttribute(78, "GridAggregates", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment>((__builder5) => {
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridAggregate>(79);
                            __builder5.AddComponentParameter(80, "Field", "EstimatedHours");
                            __builder5.AddComponentParameter(81, "Aggregate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridAggregateType>(Telerik.Blazor.GridAggregateType.Sum));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(82, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridAggregate>(83);
                            __builder5.AddComponentParameter(84, "Field", "BillableHours");
                            __builder5.AddComponentParameter(85, "Aggregate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridAggregateType>(Telerik.Blazor.GridAggregateType.Sum));
                            __builder5.CloseComponent();
                        }
                        ));
                        // Column order here is the display order. The Field strings must match
                        // BillingTableStoryEditModel property names exactly, or the column shows
                        // no data.
                        __builder4.AddAttribute(86, "GridColumns", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment>((__builder5) => {
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(87);
                            __builder5.AddComponentParameter(88, "Field", "StoryNumber");
                            __builder5.AddComponentParameter(89, "Title", "#");
                            __builder5.AddComponentParameter(90, "Width", "80px");
                            __builder5.AddComponentParameter(91, "Editable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(92, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(93);
                            __builder5.AddComponentParameter(94, "Field", "StoryName");
                            __builder5.AddComponentParameter(95, "Title", "Story");
                            __builder5.AddComponentParameter(96, "Width", "300px");
                            // Exactly one of the two StoryName columns is visible at a time. This
                            // one shows when XSmall is false, meaning the viewport is at least
                            // 1370px wide; the next column takes over below that width.
                            __builder5.AddComponentParameter(97, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool?>(!XSmall));
                            __builder5.AddComponentParameter(98, "Editable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                            __builder5.AddAttribute(99, "Template", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment<object>>((context) => (__builder6) => {
                                // The template receives the row as object. The `as` cast means
                                // anything that isn't a BillingTableStoryEditModel renders an
                                // empty cell instead of throwing.
                                BillingTableStoryEditModel model = context as BillingTableStoryEditModel;
                                if (model is not null) {
                                    __builder6.OpenElement(100, "div");
                                    __builder6.AddAttribute(101, "class", "custom-ellipsis hover-link");
                                    __builder6.AddAttribute(102, "style", "cursor: pointer;");
                                    // Clicking the story name opens the story editor for that row.
                                    // This is the same action as the pencil icon in the Actions
                                    // column.
                                    __builder6.AddAttribute(103, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => EditStory(model)));
                                    __builder6.AddContent(104, model.StoryName);
                                    __builder6.CloseElement();
                                }
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(105, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(106);
                            __builder5.AddComponentParameter(107, "Field", "StoryName");
                            __builder5.AddComponentParameter(108, "Title", "Title");
                            __builder5.AddComponentParameter(109, "Width", "300px");
                            // The narrow-screen twin of the Story column. It leaves out the
                            // Editable=false setting, so Incell mode lets the name be edited, and
                            // it has no click-to-open link.
                            __builder5.AddComponentParameter(110, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool?>(XSmall));
                            __builder5.AddAttribute(111, "Template", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment<object>>((context) => (__builder6) => {
                                BillingTableStoryEditModel model = context as BillingTableStoryEditModel;
                                if (model is not null) {
                                    __builder6.OpenElement(112, "div");
                                    __builder6.AddAttribute(113, "class", "custom-ellipsis");
                                    __builder6.AddContent(114, model.StoryName);
                                    __builder6.CloseElement();
                                }
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(115, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(116);
                            __builder5.AddComponentParameter(117, "Field", "ProjectName");
                            __builder5.AddComponentParameter(118, "Title", "Project");
                            __builder5.AddComponentParameter(119, "Width", "200px");
                            __builder5.AddComponentParameter(120, "Editable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(121, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(122);
                            __builder5.AddComponentParameter(123, "Field", "ClientName");
                            __builder5.AddComponentParameter(124, "Title", "Client");
                            __builder5.AddComponentParameter(125, "Width", "200px");
                            __builder5.AddComponentParameter(126, "Editable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(127, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(128);
                            __builder5.AddComponentParameter(129, "Field", "AssignedToName");
                            __builder5.AddComponentParameter(130, "Title", "Assigned To");
                            __builder5.AddComponentParameter(131, "Width", "200px");
                            __builder5.AddComponentParameter(132, "Editable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(133, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(134);
                            // Shows the status as a coloured pill badge, not editable, with
                            // resizing capped at its 120px width.
                            __builder5.AddComponentParameter(135, "Field", "StoryStatus");
                            __builder5.AddComponentParameter(136, "Title", "Status");
                            __builder5.AddComponentParameter(137, "Width", "120px");
                            __builder5.AddComponentParameter(138, "MaxResizableWidth", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<decimal>(120));
                            __builder5.AddComponentParameter(139, "TextAlign", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ColumnTextAlign?>(Telerik.Blazor.ColumnTextAlign.Center));
                            __builder5.AddComponentParameter(140, "Editable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                            __builder5.AddAttribute(141, "Template", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment<object>>((context) => (__builder6) => {
                                BillingTableStoryEditModel model = context as BillingTableStoryEditModel;
                                if (model is not null) {
                                    // The badge colour is chosen by matching StoryStatusId against
                                    // four fixed IDs, giving Warning, Success, Primary or Danger.
                                    // Any other ID falls to Secondary. The ID matched for Success
                                    // is the same one OnInitializedAsync sets as the default
                                    // status filter.
                                    switch (model!.StoryStatusId) {
                                        case "29a4be04-c982-4017-a2c5-88c7bb6bd039":
                                            __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxBadge>(142);
                                            __builder6.AddComponentParameter(143, "CssClass", "w-100");
                                            __builder6.AddComponentParameter(144, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.BadgeType?>(Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                            __builder6.AddComponentParameter(145, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.ThemeColor?>(Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Warning));
                                            __builder6.AddAttribute(146, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                                // In every branch the badge text is the status name
                                                // in upper case; only the colour differs between
                                                // cases.
                                                __builder7.AddContent(147, model.StoryStatus.ToUpper());
                                            }
                                            ));
                                            __builder6.CloseComponent();
                                            break;
                                        case "71bebeca-09d4-4743-aa7c-ed87447049d0":
                                            __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxBadge>(148);
                                            __builder6.AddComponentParameter(149, "CssClass", "w-100");
                                            __builder6.AddComponentParameter(150, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.BadgeType?>(Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                            __builder6.AddComponentParameter(151, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.ThemeColor?>(Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Success));
                                            __builder6.AddAttribute(152, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                                __builder7.AddContent(153, model.StoryStatus.ToUpper());
                                            }
                                            ));
                                            __builder6.CloseComponent();
                                            break;
                                        case "be850e74-3993-4922-b0cc-818481aa80f8":
                                            __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxBadge>(154);
                                            __builder6.AddComponentParameter(155, "CssClass", "w-100");
                                            __builder6.AddComponentParameter(156, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.BadgeType?>(Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                            __builder6.AddComponentParameter(157, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.ThemeColor?>(Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                            __builder6.AddAttribute(158, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                                __builder7.AddContent(159, model.StoryStatus.ToUpper());
                                            }
                                            ));
                                            __builder6.CloseComponent();
                                            break;
                                        case "82aa2c4f-c759-4716-9c67-937c77626095":
                                            __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxBadge>(160);
                                            __builder6.AddComponentParameter(161, "CssClass", "w-100");
                                            __builder6.AddComponentParameter(162, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.BadgeType?>(Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                            __builder6.AddComponentParameter(163, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.ThemeColor?>(Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Danger));
                                            __builder6.AddAttribute(164, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                                __builder7.AddContent(165, model.StoryStatus.ToUpper());
                                            }
                                            ));
                                            __builder6.CloseComponent();
                                            break;
                                        default:
                                            __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxBadge>(166);
                                            __builder6.AddComponentParameter(167, "CssClass", "w-100");
                                            __builder6.AddComponentParameter(168, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.BadgeType?>(Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                            __builder6.AddComponentParameter(169, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.Bootstrap.ThemeColor?>(Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Secondary));
                                            __builder6.AddAttribute(170, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                                __builder7.AddContent(171, model.StoryStatus.ToUpper());
                                            }
                                            ));
                                            __builder6.CloseComponent();
                                            break;
                                    }
                                }
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(172, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(173);
                            // Dev Est shows EstimatedHours, is right-aligned and is editable
                            // in-cell.
                            __builder5.AddComponentParameter(174, "Field", "EstimatedHours");
                            __builder5.AddComponentParameter(175, "Title", "Dev Est");
                            __builder5.AddComponentParameter(176, "Width", "100px");
                            __builder5.AddComponentParameter(177, "TextAlign", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ColumnTextAlign?>(Telerik.Blazor.ColumnTextAlign.Right));
                            // The group footer shows the group's summed EstimatedHours. Its
                            // tooltip shows that sum times rate, formatted as currency in the
                            // current culture. For example, a group summing to 12 hours gives 12 ×
                            // 125 = 1500, shown with the C format.
                            __builder5.AddAttribute(178, "GroupFooterTemplate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment<Telerik.Blazor.Components.GridGroupTemplateContext>>((context) => (__builder6) => {
                                var rate = 125;
                                __builder6.OpenElement(179, "div");
                                __builder6.AddAttribute(180, "class", "w-100");
                                __builder6.AddAttribute(181, "style", "text-align: right;");
                                __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(182);
                                __builder6.AddComponentParameter(183, "Text", $"{(context.Sum * rate).Value:C}");
                                __builder6.AddAttribute(184, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenElement(185, "span");
                                    __builder7.AddAttribute(186, "style", "font-size: .9em;");
                                    __builder7.AddContent(187, $"{context.Sum}");
                                    __builder7.CloseElement();
                                }
                                ));
                                __builder6.CloseComponent();
                                __builder6.CloseElement();
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(188, "\r\n                                            ");
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(189);
                            // PO Est shows BillableHours, is right-aligned and is editable
                            // in-cell.
                            __builder5.AddComponentParameter(190, "Field", "BillableHours");
                            __builder5.AddComponentParameter(191, "Title", "PO Est");
                            __builder5.AddComponentParameter(192, "Width", "100px");
                            __builder5.AddComponentParameter(193, "TextAlign", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.ColumnTextAlign?>(Telerik.Blazor.ColumnTextAlign.Right));
                            // Same footer as Dev Est, applied to the BillableHours sum. For
                            // example, 6.5 hours × 125 gives 812.5 in the tooltip.
                            __builder5.AddAttribute(194, "GroupFooterTemplate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment<Telerik.Blazor.Components.GridGroupTemplateContext>>((context) => (__builder6) => {
                                var rate = 125;
                                __builder6.OpenElement(195, "div");
                                __builder6.AddAttribute(196, "class", "w-100");
                                __builder6.AddAttribute(197, "style", "text-align: right;");
                                __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(198);
                                __builder6.AddComponentParameter(199, "Text", $"{(context.Sum * rate).Value:C}");
                                __builder6.AddAttribute(200, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenElement(201, "span");
                                    __builder7.AddAttribute(202, "style", "font-size: .9em;");
                                    __builder7.AddContent(203, $"{context.Sum}");
                                    __builder7.CloseElement();
                                }
                                ));
                                __builder6.CloseComponent();
                                __builder6.CloseElement();
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(204, "\r\n                                            ");
                            // The Actions column has no Field, so it is not tied to data or
                            // editing. Locked keeps it in place while the other columns scroll
                            // horizontally.
                            __builder5.OpenComponent<Telerik.Blazor.Components.GridColumn>(205);
                            __builder5.AddComponentParameter(206, "Width", "100px");
                            __builder5.AddComponentParameter(207, "Locked", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                            __builder5.AddAttribute(208, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddMarkupContent(209, "\r\n                                                    Actions\r\n                                                ");
                            }
                            ));
                            __builder5.AddAttribute(210, "Template", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RenderFragment<object>>((context) => (__builder6) => {
                                BillingTableStoryEditModel model = context as BillingTableStoryEditModel;
                                if (model is not null) {
                                    __builder6.OpenElement(211, "div");
                                    __builder6.AddAttribute(212, "class", "hover-target");
                                    __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(213);
                                    __builder6.AddComponentParameter(214, "Text", "Edit this story");
                                    __builder6.AddAttribute(215, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<Havit.Blazor.Components.Web.HxIcon>(216);
                                        __builder7.AddComponentParameter(217, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.IconBase>((Havit.Blazor.Components.Web.IconBase)(Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.PencilFill)));
                                        __builder7.AddComponentParameter(218, "style", "cursor: pointer;margin-left: 10px;");
                                        // The pencil opens the story editor through EditStory, the
                                        // same as clicking the story name.
                                        __builder7.AddComponentParameter(219, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, __e => EditStory(model)));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    // The ticket icon appears only for stories that have a
                                    // TicketId. Its click hands that id to the ticket editor.
                                    if (model.TicketId != null) {
                                        __builder6.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(220);
                                        __builder6.AddComponentParameter(221, "Text", "View related ticket");
                                        __builder6.AddAttribute(222, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.OpenComponent<Havit.Blazor.Components.Web.HxIcon>(223);
                                            __builder7.AddComponentParameter(224, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Havit.Blazor.Components.Web.IconBase>((Havit.Blazor.Components.Web.IconBase)(Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.TicketPerforatedFill)));
                                            __builder7.AddComponentParameter(225, "style", "cursor: pointer;margin-left: 10px;");
                                            __builder7.AddComponentParameter(226, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, __e => ViewTicket(model.TicketId)));
                                            __builder7.CloseComponent();
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    __builder6.CloseElement();
                                }
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        // The grid reference is captured during rendering, so _grid stays null
                        // until the grid has rendered. OnAfterRenderAsync relies on that null
                        // check before applying grouping.
                        __builder4.AddComponentReferenceCapture(227, (__value) => {
#nullable restore
                         _grid = (Telerik.Blazor.Components.TelerikGrid<QuareVex.Shared.Models.Billables.BillingTableStoryEditModel>)__value;

#nullable disable
                        }
                        );
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(228, "\r\n            ");
                    // Story editor shared by every row and opened through EditStory. Its
                    // StorySaved callback ignores the story id it is given and reloads the whole
                    // list with the loader shown.
                    __builder3.OpenComponent<QuareVex.Client.Pages.Projects.ProjectStoryEditOffcanvas>(229);
                    __builder3.AddComponentParameter(230, "StorySaved", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, () => LoadStories(true))));
                    __builder3.AddComponentReferenceCapture(231, (__value) => {
#nullable restore
                         _storyEditOffcanvas = (QuareVex.Client.Pages.Projects.ProjectStoryEditOffcanvas)__value;

#nullable disable
                    }
                    );
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(232, "\r\n            ");
                    // Ticket editor opened through ViewTicket. CanOpenStories is passed as true,
                    // and a saved ticket reloads the list the same way a saved story does.
                    __builder3.OpenComponent<QuareVex.Client.Pages.Tickets.TicketEditOffcanvas>(233);
                    __builder3.AddComponentParameter(234, "CanOpenStories", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder3.AddComponentParameter(235, "TicketSaved", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => LoadStories(true))));
                    __builder3.AddComponentReferenceCapture(236, (__value) => {
#nullable restore
                         _ticketEditOffcanvas = (QuareVex.Client.Pages.Tickets.TicketEditOffcanvas)__value;

#nullable disable
                    }
                    );
                    __builder3.CloseComponent();
                }
                ));
                // Users who fail the policy get RedirectToLogin, wrapped in an "Unauthorized"
                // element.
                __builder2.AddAttribute(237, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((authContext) => (__builder3) => {
                    __builder3.OpenElement(238, "Unauthorized");
                    __builder3.OpenComponent<RedirectToLogin>(239);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(240, "\r\n    ");
                // The four media queries sit outside AuthorizeView, so they run for every visitor.
                // Each OnChange writes whether its query matches into one flag. For example, at
                // 1500px wide XSmall is false, Small is true, and Medium and Large are false.
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikMediaQuery>(241);
                __builder2.AddComponentParameter(242, "Media", "(max-width: 1369px)");
                __builder2.AddComponentParameter(243, "OnChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool changed) => { XSmall = changed; })));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(244, "\r\n    ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikMediaQuery>(245);
                __builder2.AddComponentParameter(246, "Media", "(min-width: 1370px)");
                __builder2.AddComponentParameter(247, "OnChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool changed) => { Small = changed; })));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(248, "\r\n    ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikMediaQuery>(249);
                __builder2.AddComponentParameter(250, "Media", "(min-width: 1560px)");
                __builder2.AddComponentParameter(251, "OnChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool changed) => { Medium = changed; })));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(252, "\r\n    ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikMediaQuery>(253);
                __builder2.AddComponentParameter(254, "Media", "(min-width: 1980px)");
                __builder2.AddComponentParameter(255, "OnChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool changed) => { Large = changed; })));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
#nullable restore
       
    /// <summary>
    /// True below 1370px. It decides which of the two StoryName columns is visible.
    /// </summary>
    bool XSmall { get; set; }

    bool Small { get; set; }

    bool Medium { get; set; }

    bool Large { get; set; }

    /// <summary>
    /// BillablesService supplies the grid rows and saves in-cell edits. SprintService and
    /// ProjectService supply the two filter selectors.
    /// </summary>
    [Inject] private BillablesService BillablesService { get; set; } = null!;
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] private ProjectService ProjectService { get; set; } = null!;
    [Inject] private ClientService ClientService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    /// <summary>
    /// Null until the first load completes. Each LoadStories call replaces it whole.
    /// </summary>
    private List<BillingTableStoryEditModel>? _storyModels;
    private List<DropdownItem>? _sprints;
    private List<DropdownItem>? _storyStatuses;
    /// <summary>
    /// Holds every filter value sent to GetBillingTableStories. SprintId, StoryStatusId and
    /// OnlyBillableStories are views onto this object, so any value written here goes out with the
    /// next load.
    /// </summary>
    private BillingTableFilterModel _filterModel = new();
    private TelerikGrid<BillingTableStoryEditModel>? _grid;

    /// <summary>
    /// Both are filled by component reference capture during rendering. EditStory and ViewTicket
    /// dereference them with `!`, which holds because their icons and links only exist after the
    /// offcanvases have rendered.
    /// </summary>
    private ProjectStoryEditOffcanvas? _storyEditOffcanvas;
    private TicketEditOffcanvas? _ticketEditOffcanvas;

    /// <summary>
    /// Drives the loader container. LoadStories always resets it to false once the response
    /// arrives.
    /// </summary>
    private bool _isLoading = false;

    /// <summary>
    /// The current sprint and the default status are written into the filter before any load
    /// starts, so the first story fetch already uses them. The three loads then run concurrently,
    /// and initialisation finishes only when all three have completed.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var currentSprint = await SprintService.GetCurrentSprint();
        _filterModel.SprintId = currentSprint.Id;
        _filterModel.StoryStatusId = "71bebeca-09d4-4743-aa7c-ed87447049d0";

        await Task.WhenAll(
            LoadSprints(),
            LoadStoryStatuses(),
            LoadStories(true)
        );
    }

    // The grid exists once the signed-in view has rendered: group it then, once.
    private bool _gridGrouped;

    /// <summary>
    /// The flag is set before awaiting SetGridGroup, so a render that happens during the await
    /// returns early instead of grouping a second time. The firstRender argument is not used
    /// because the check depends on whether the grid exists.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_grid is null || _gridGrouped)
            return;
        _gridGrouped = true;
        await SetGridGroup();
    }

    /// <summary>
    /// showLoading is false only after an in-cell update, which keeps the loader from covering the
    /// grid for a quick refresh. The method does not itself ask for a render. Callers inside event
    /// callbacks get one automatically, while OnFilter calls StateHasChanged explicitly.
    /// </summary>
    private async Task LoadStories(bool showLoading)
    {
        if (showLoading)
            _isLoading = true;
        var response = await BillablesService.GetBillingTableStories(_filterModel);
        _storyModels = response;
        _isLoading = false;
    }

    /// <summary>
    /// Opens the story editor with the row's project, epic and story ids. The other three arguments
    /// are always passed as null.
    /// </summary>
    private async Task EditStory(BillingTableStoryEditModel storyModel)
    {
        await _storyEditOffcanvas!.AddEditAsync(storyModel?.ProjectId, storyModel?.EpicId, storyModel?.StoryId, null, null, null);
    }

    /// <summary>
    /// Opens the ticket editor for an existing ticket. The second argument is always null here.
    /// </summary>
    private async Task ViewTicket(string ticketId)
    {
        await _ticketEditOffcanvas!.AddEditAsync(ticketId, null);
    }

    /// <summary>
    /// Fills the sprint selector with the service's open-sprint options. The arguments are passed
    /// through unchanged.
    /// </summary>
    private async Task LoadSprints()
    {
        _sprints = await SprintService.GetOpenSprintSelectors(null, 2);
    }

    /// <summary>
    /// Fills the status selector. The four fixed IDs in the badge switch are matched against the
    /// ids stored on each story, not against this list.
    /// </summary>
    private async Task LoadStoryStatuses()
    {
        _storyStatuses = await ProjectService.GetProjectStoryStatusSelectors();
    }

    /// <summary>
    /// Groups rows first by ClientName, then within each client by ProjectName in descending order.
    /// The group footers then total hours per client and per project.
    /// </summary>
    private async Task SetGridGroup()
    {
        var state = new GridState<BillingTableStoryEditModel>
        {
            GroupDescriptors = new List<GroupDescriptor>
            {
                new GroupDescriptor() { Member = nameof(BillingTableStoryEditModel.ClientName), MemberType = typeof(string) },
                new GroupDescriptor() { Member = nameof(BillingTableStoryEditModel.ProjectName), MemberType = typeof(bool), SortDirection = Telerik.DataSource.ListSortDirection.Descending }
            }
        };
        // _grid is not null here because OnAfterRenderAsync returns early until the grid reference
        // has been captured.
        await _grid!.SetStateAsync(state);
    }

    /// <summary>
    /// Called after an in-cell edit is committed. The edited row is sent to the server. Any status
    /// other than 200 OK shows an error and skips the reload. On success the list reloads without
    /// the loader, so the shown values and group sums come from the server.
    /// </summary>
    private async Task UpdateItem(GridCommandEventArgs args)
    {
        var item = (BillingTableStoryEditModel)args.Item;
        var response = await BillablesService.UpdateBillingTableStory(item);

        if (response.StatusCode != HttpStatusCode.OK)
        {
            MessengerService.AddError("Error updating story");
            return;
        }
        await LoadStories(false);
    }

    /// <summary>
    /// Bridges the sprint selector's binding to _filterModel. Every assignment reloads, even if the
    /// value is unchanged.
    /// </summary>
    private string SprintId
    {
        get => _filterModel.SprintId;
        set
        {
            _filterModel.SprintId = value;
            OnFilter();
        }
    }

    /// <summary>
    /// The same pattern as SprintId, for the billable-only switch.
    /// </summary>
    private bool OnlyBillableStories
    {
        get => _filterModel.OnlyBillableStories;
        set
        {
            _filterModel.OnlyBillableStories = value;
            OnFilter();
        }
    }

    /// <summary>
    /// The same pattern as SprintId. A null value from the selector's "All Statuses..." option is
    /// stored as is.
    /// </summary>
    private string StoryStatusId
    {
        get => _filterModel.StoryStatusId;
        set
        {
            _filterModel.StoryStatusId = value;
            OnFilter();
        }
    }

    /// <summary>
    /// The reload starts without being awaited, so the property setter returns immediately.
    /// StateHasChanged is needed afterwards because the reload completes outside the event callback
    /// that would otherwise re-render. Rapid filter changes can start overlapping loads, and
    /// whichever finishes last sets _storyModels.
    /// </summary>
    private void OnFilter()
    {
        Task.Run(async () =>
        {
            await LoadStories(true);
            StateHasChanged();
        });
    }

#nullable disable
        /// <summary>
        /// Gives the page the InteractiveWebAssemblyRenderMode. The false argument turns off
        /// prerendering, so the page renders only once it runs in WebAssembly.
        /// </summary>
        private sealed class __PrivateComponentRenderModeAttribute : global::Microsoft.AspNetCore.Components.RenderModeAttribute
        {
            private static global::Microsoft.AspNetCore.Components.IComponentRenderMode ModeImpl => new global::Microsoft.AspNetCore.Components.Web.InteractiveWebAssemblyRenderMode(false);

            public override global::Microsoft.AspNetCore.Components.IComponentRenderMode Mode => ModeImpl;
        }
    }
}
#pragma warning restore 1591
