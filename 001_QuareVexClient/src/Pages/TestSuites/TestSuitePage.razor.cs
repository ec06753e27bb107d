/*
 * Renders one test suite as an interactive Blazor page, building its whole UI in C# through
 * RenderTreeBuilder calls instead of Razor markup. Data enters only through LoadData, which
 * replaces TestSuiteModel from TestSuiteService whenever parameters are set and again after a
 * successful add or delete, or when an edit modal closes. The render methods read that model:
 * BuildRenderTree wraps PageContent, which holds SuiteHeader and SuiteBody, and SuiteBody emits
 * SectionHeader, SectionBody and SectionColumns for each section. Clicks, key presses and row
 * drops in that tree call back into the action methods. The section modal, test case modal and
 * email offcanvas are rendered once at the bottom of the page and reached through captured
 * references, so their actions do nothing until the first render has filled those references.
 */
using System.Web;
using System.Linq.Expressions;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.TestSuites;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Layouts;
using static System.Runtime.InteropServices.JavaScript.JSType;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.TestSuites;

/// <summary>
/// The route fills TestSuiteId from the URL segment, and the nested attribute at the end of the
/// class turns off prerendering, so the component renders only in the browser.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/TestSuite/{TestSuiteId}")]
[Authorize]
[NoPrerenderWebAssemblyRenderMode]
public class TestSuitePage : ComponentBase
{
    [Inject]
    private StateContainer StateContainer { get; set; }
    
    [Inject]
    private TestSuiteService TestSuiteService { get; set; }
    
    [Inject]
    private IAuthorizationService AuthService { get; set; }
    
    /// <summary>
    /// Initialised to an empty model so the first render, which runs before the fetch completes,
    /// reads an object and not null.
    /// </summary>
    private TestSuiteModel TestSuiteModel { get; set; } = new();

    /// <summary>
    /// True until the first LoadData finishes. SuiteBody binds the loader's visibility to it, so
    /// the overlay appears only during the first load, not on later reloads.
    /// </summary>
    private bool _initialLoad = true;
    
    private int CurrentPage { get; set; } = 1;
    
    private IEnumerable<ProjectEnhancedDropdownViewModel> _projectDropdownViewModels;
    
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        return base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Runs on first display and again whenever the route parameter changes, so moving to another
    /// suite ID reloads the data without creating a new component.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
        // Cleared only after the await, so the loader stays visible for the whole first fetch.
        _initialLoad = false;
    }

    /// <summary>
    /// The single refresh path: the delete and quick add handlers call it directly, and both modals
    /// call it through their ModalClosed callbacks.
    /// </summary>
    protected async Task LoadData()
    {
        // Replaces the whole model, sections and test cases included, so any unsaved client-side
        // edits held in the old model are dropped.
        TestSuiteModel = await TestSuiteService.GetTestCases(TestSuiteId);
        
        // Forces a render as soon as the new model arrives, including when LoadData runs from a
        // modal callback.
        StateHasChanged();
    }
    
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }
    
    [Parameter]
    public string TestSuiteId { get; set; }
    
    private TestCaseSectionEditModal TestCaseSectionEditModal { get; set; }
    
    /// <summary>
    /// A null id is passed by the New Section button; a section's pencil icon passes that section's
    /// id. Both go to the same modal method with the suite id.
    /// </summary>
    private async Task AddEditSection(string id = null)
    {
        // The reference is assigned by AddComponentReferenceCapture during rendering, so a click
        // before that render returns without opening anything.
        if (TestCaseSectionEditModal is null)
        {
            return;
        }

        await TestCaseSectionEditModal.AddEdit(TestSuiteId, id);
    }

    /// <summary>
    /// Asks for confirmation first. On decline, or on a non-success HTTP status, nothing reloads
    /// and the section stays on screen.
    /// </summary>
    private async Task DeleteSection(TestCaseSectionModel model)
    {
        var confirmed = await MessageBox.ConfirmAsync("Delete Section", $"Are you sure you want to delete section {model.Name}?");

        if (confirmed)
        {
            var deleteTestCaseSectionResponse = await TestSuiteService.DeleteSection(model.Id);

            if (deleteTestCaseSectionResponse.HttpResponseMessage.IsSuccessStatusCode)
            {
                await LoadData();
            }
        }
    }
    
    private TestCaseEditModal TestCaseEditModal { get; set; }
    
    /// <summary>
    /// Opens the test case modal for a given section; the Name cell passes both the section id and
    /// the row's test case id.
    /// </summary>
    private async Task AddEditTestCase(string sectionId, string id = null)
    {
        if (TestCaseEditModal is null)
        {
            return;
        }

        await TestCaseEditModal.AddEdit(sectionId, id);
    }
    /// <summary>
    /// Tags the section's pending model with its section id before posting, since one model per
    /// section is typed into and submitted from that section's input. The list reloads only on a
    /// success status.
    /// </summary>
    private async Task QuickAddTestCaseItem(string sectionId, TestCaseEditModel model)
    {
        model.TestCaseSectionId = sectionId;
        
        var addTestCaseResponse = await TestSuiteService.AddTestCase(model);
        
        if (addTestCaseResponse.HttpResponseMessage.IsSuccessStatusCode)
        {
            await LoadData();
        }
        
    }

    /// <summary>
    /// Code names the physical key, so both the main Enter and the keypad Enter submit; every other
    /// key is ignored.
    /// </summary>
    private async Task QuickAddOnEnter(KeyboardEventArgs e, TestCaseSectionModel section)
    {
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            await QuickAddTestCaseItem(section.Id, section.NewTestCaseEditModel);
        }
    }

    private async Task DeleteTestCase(TestCaseEditModel model)
    {
        var confirmed = await MessageBox.ConfirmAsync("Delete Test Case", $"Are you sure you want to delete test {model.Name}?");

        if (confirmed)
        {
            var deleteTestCaseResponse = await TestSuiteService.DeleteTestCase(model.Id);

            if (deleteTestCaseResponse.HttpResponseMessage.IsSuccessStatusCode)
            {
                await LoadData();
            }
        }
    }
    
    /// <summary>
    /// Renders the Actions cell. The grid passes the row as object, so the cast guards against a
    /// context that is not a TestCaseEditModel and renders nothing in that case.
    /// </summary>
    private RenderFragment ActionsTemplate(object context) => builder =>
    {
        var model = context as TestCaseEditModel;

        if (model is null) return;

        builder.OpenComponent<HxTooltip>(0);
        builder.AddComponentParameter(1, "Text", "Delete");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<HxIcon>(0);
            tooltip.AddComponentParameter(1, "Icon", BootstrapIcon.Trash);
            tooltip.AddComponentParameter(2, "CssClass", "text-danger");
            tooltip.AddComponentParameter(3, "style", "cursor: pointer; margin-left: 10px;");
            // The lambda captures this row's model, so each trash icon deletes its own test case
            // after confirmation.
            tooltip.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => DeleteTestCase(model)));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
    };
    
    /// <summary>
    /// Rewrites the section's own list, which is also the grid's Data, then persists the new order.
    /// Example: from [A,B,C,D], dropping A after C removes A to give [B,C,D]; C is at index 1,
    /// After makes it 2, and inserting there gives [B,C,A,D].
    /// </summary>
    private async Task OnRowDropHandler(GridRowDropEventArgs<TestCaseEditModel> args, TestCaseSectionModel section)
    {
        // Removing first makes the destination index refer to the list without the dragged item,
        // which keeps the insert position correct when an item moves down the list.
        section.TestCases.Remove(args.Item);
        var index = section.TestCases.IndexOf(args.DestinationItem);

        if (args.DropPosition == GridRowDropPosition.After)
        {
            index++;
        }
        section.TestCases.Insert(index, args.Item);

        await SaveTestCaseOrder(section.TestCases);
    }
    
    /// <summary>
    /// Numbers the list 1..n in its current order. For [B,C,A,D] this gives B=1, C=2, A=3, D=4. The
    /// whole list is then sent in a single update call.
    /// </summary>
    private async Task SaveTestCaseOrder(List<TestCaseEditModel> testCases)
    {
        var order = 1;
        foreach (var testCase in testCases)
        {
            testCase.Order = order;
            order++;
        }
        
        await TestSuiteService.UpdateTestCases(testCases);
    }
    
    private EmailTestSuiteOffcanvas EmailTestSuiteOffcanvas { get; set; }
    /// <summary>
    /// Opens the email offcanvas for the given suite id. Like the modal helpers, it does nothing
    /// until the reference has been captured.
    /// </summary>
    private async Task NotifyTestSuite(string id)
    {
        if (EmailTestSuiteOffcanvas is null)
        {
            return;
        }
        
        await EmailTestSuiteOffcanvas.Show(id);
    }
    
    /// <summary>
    /// Called by the grid for each row. A row with one or more failed tests gets the red background
    /// classes, for example 2 failures; a row with 0 keeps the default styling.
    /// </summary>
    private void RowRendered(GridRowRenderEventArgs args)
    {
        var model = args.Item as TestCaseEditModel;
        if (model.NumberFailedTests > 0)
        {
            args.Class = "bg-danger text-white";
        }
    }
    
    /// <summary>
    /// Sets the closed flag on a freshly fetched copy of the suite, not on the loaded
    /// TestSuiteModel. It then sends that copy back and returns to the suites list.
    /// </summary>
    private async Task CloseTestSuite()
    {
        var model = await TestSuiteService.GetById(TestSuiteId);
        
        model.IsClosed = true;

        await TestSuiteService.Update(model);
        
        // With forceLoad false the router navigates on the client, so the app is not reloaded from
        // the server.
        NavigationManager.NavigateTo("/TestSuites", forceLoad: false, replace: false);
    }

    /// <summary>
    /// Sequence numbers are literals so Blazor's diff can match elements between renders. Each
    /// RenderFragment lambda starts its own numbering at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)PageContent);
        builder.CloseComponent();
    }

    private void PageContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnvironmentPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, "Tests - ");
            title.AddContent(1, "Spark");
        }));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-md");
        builder.OpenComponent<HxCard>(6);
        builder.AddAttribute(7, "HeaderTemplate", (RenderFragment)SuiteHeader);
        builder.AddAttribute(8, "BodyTemplate", (RenderFragment)SuiteBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The dialogs sit outside the card so they exist on every render and their references get
        // captured. Closing either modal triggers LoadData, which picks up any change it saved.
        builder.OpenComponent<TestCaseSectionEditModal>(9);
        builder.AddComponentParameter(10, "ModalClosed", EventCallback.Factory.Create(this, (Func<Task>)LoadData));
        builder.AddComponentReferenceCapture(11, value => TestCaseSectionEditModal = (TestCaseSectionEditModal)value);
        builder.CloseComponent();

        builder.OpenComponent<TestCaseEditModal>(12);
        builder.AddComponentParameter(13, "ModalClosed", EventCallback.Factory.Create(this, (Func<Task>)LoadData));
        builder.AddComponentReferenceCapture(14, value => TestCaseEditModal = (TestCaseEditModal)value);
        builder.CloseComponent();

        builder.OpenComponent<EmailTestSuiteOffcanvas>(15);
        builder.AddComponentReferenceCapture(16, value => EmailTestSuiteOffcanvas = (EmailTestSuiteOffcanvas)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the suite name on the left and the notify and close icons on the right, followed by
    /// the New Section button, all inside one flex row.
    /// </summary>
    private void SuiteHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between align-items-center");
        builder.OpenElement(2, "h5");
        builder.AddAttribute(3, "class", "mb-0");
        builder.AddContent(4, "UAT - ");
        builder.AddContent(5, TestSuiteModel.Name);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "font-size: 20px;");

        builder.OpenComponent<HxTooltip>(8);
        builder.AddComponentParameter(9, "Text", "Notify Clients");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<HxIcon>(0);
            tooltip.AddComponentParameter(1, "Icon", BootstrapIcon.SendFill);
            tooltip.AddComponentParameter(2, "style", "cursor: pointer; margin-left: 10px;");
            tooltip.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => NotifyTestSuite(TestSuiteId)));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(11, " ");

        builder.OpenComponent<HxTooltip>(12);
        builder.AddComponentParameter(13, "Text", "Close Test Suite");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<HxIcon>(0);
            tooltip.AddComponentParameter(1, "Icon", BootstrapIcon.SignStop);
            tooltip.AddComponentParameter(2, "style", "cursor: pointer; margin-left: 10px;");
            tooltip.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => CloseTestSuite()));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<HxButton>(15);
        builder.AddComponentParameter(16, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddComponentParameter(17, "Color", (ThemeColor?)ThemeColor.Primary);
        // Calls AddEditSection with no id, so the modal receives a null section id.
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditSection()));
        builder.AddComponentParameter(19, "Text", "New Section");
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The loader is placed inside a position-relative wrapper so it can overlay the section cards
    /// below it.
    /// </summary>
    private void SuiteBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mt-3");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "position-relative");

        builder.OpenComponent<TelerikLoaderContainer>(4);
        builder.AddComponentParameter(5, "Visible", _initialLoad);
        builder.AddComponentParameter(6, "Text", "Please wait...");
        builder.CloseComponent();

        // A C# foreach gives each iteration its own section variable, so every card's header and
        // body lambdas keep their own section even though they run later.
        foreach (var section in TestSuiteModel.TestCaseSections)
        {
            builder.OpenComponent<HxCard>(7);
            builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)(header => SectionHeader(header, section)));
            builder.AddAttribute(9, "BodyTemplate", (RenderFragment)(body => SectionBody(body, section)));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private void SectionHeader(RenderTreeBuilder builder, TestCaseSectionModel section)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(2, "h5");
        builder.AddAttribute(3, "class", "mb-0");
        builder.AddContent(4, section.Name);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.OpenComponent<HxIcon>(6);
        builder.AddComponentParameter(7, "Icon", BootstrapIcon.PencilFill);
        builder.AddComponentParameter(8, "style", "cursor: pointer;");
        builder.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditSection(section.Id)));
        builder.CloseComponent();

        builder.AddMarkupContent(10, " ");

        builder.OpenComponent<HxIcon>(11);
        builder.AddComponentParameter(12, "Icon", BootstrapIcon.Trash);
        builder.AddComponentParameter(13, "CssClass", "text-danger");
        builder.AddComponentParameter(14, "style", "cursor: pointer; margin-left: 10px;");
        builder.AddComponentParameter(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => DeleteSection(section)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the quick add input above the section's grid. The input edits
    /// section.NewTestCaseEditModel.Name and Enter submits that model.
    /// </summary>
    private void SectionBody(RenderTreeBuilder builder, TestCaseSectionModel section)
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "row mb-1");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-md-12");
        builder.OpenElement(5, "div");

        builder.OpenComponent<HxInputText>(6);
        // With OnChange the typed name is written back on the change event, not on each keystroke.
        builder.AddComponentParameter(7, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(8, "Placeholder", "type your test case");
        builder.AddComponentParameter(9, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => QuickAddOnEnter(e, section)));
        builder.AddComponentParameter(10, "Value", section.NewTestCaseEditModel.Name);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => section.NewTestCaseEditModel.Name = value));
        // Blazor input components use ValueExpression to identify the bound field, so it points at
        // the same property that Value and ValueChanged use.
        builder.AddComponentParameter(12, "ValueExpression", (Expression<Func<string>>)(() => section.NewTestCaseEditModel.Name));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<TelerikGrid<TestCaseEditModel>>(13);
        builder.AddComponentParameter(14, "Class", "");
        // Sorting, paging and grouping are off, so the rows show in list order. That is the order
        // that row dragging changes and SaveTestCaseOrder numbers.
        builder.AddComponentParameter(15, "Sortable", false);
        builder.AddComponentParameter(16, "Pageable", false);
        builder.AddComponentParameter(17, "Groupable", false);
        // The grid receives the section's list itself, so OnRowDropHandler's changes to
        // section.TestCases are what the grid shows on the next render.
        builder.AddComponentParameter(18, "Data", (IEnumerable<TestCaseEditModel>)section.TestCases);
        builder.AddComponentParameter(19, "FilterMode", GridFilterMode.None);
        builder.AddComponentParameter(20, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(21, "OnRowRender", (Action<GridRowRenderEventArgs>)RowRendered);
        builder.AddComponentParameter(22, "RowDraggable", true);
        builder.AddComponentParameter(23, "OnRowDrop", EventCallback.Factory.Create<GridRowDropEventArgs<TestCaseEditModel>>(this, args => OnRowDropHandler(args, section)));
        builder.AddAttribute(24, "GridColumns", (RenderFragment)(columns => SectionColumns(columns, section)));
        // The expanded row shows the result details for that test case, and the section name is
        // passed along with its id.
        builder.AddAttribute(25, "DetailTemplate", (RenderFragment<TestCaseEditModel>)(testCase => detail =>
        {
            if (testCase is null) return;

            detail.OpenComponent<TestCaseResultDetailsComponent>(0);
            detail.AddComponentParameter(1, "TestCaseId", testCase.Id);
            detail.AddComponentParameter(2, "SectionName", section.Name);
            detail.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Defines four columns: a clickable name, the passed and failed counts, and a locked Actions
    /// column. Each template casts the row from object and renders nothing if the cast fails.
    /// </summary>
    private void SectionColumns(RenderTreeBuilder builder, TestCaseSectionModel section)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", "Name");
        builder.AddComponentParameter(2, "Title", "Name");
        builder.AddComponentParameter(3, "Width", "450px");
        builder.AddAttribute(4, "Template", (RenderFragment<object>)(context => cell =>
        {
            var model = context as TestCaseEditModel;

            if (model is null) return;

            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "hover-link");
            cell.AddAttribute(2, "style", "cursor: pointer;");
            // Clicking the name opens the test case modal in edit mode for this row within this
            // section.
            cell.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddEditTestCase(section.Id, model.Id)));
            cell.AddContent(4, model.Name);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(5);
        builder.AddComponentParameter(6, "Field", "NumberPassedTests");
        builder.AddComponentParameter(7, "Title", "# Passed");
        builder.AddComponentParameter(8, "Width", "80px");
        builder.AddAttribute(9, "Template", (RenderFragment<object>)(context => cell =>
        {
            var model = context as TestCaseEditModel;

            if (model is null) return;

            cell.OpenElement(0, "span");
            cell.AddContent(1, model.NumberPassedTests);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(10);
        builder.AddComponentParameter(11, "Field", "NumberFailedTests");
        builder.AddComponentParameter(12, "Title", "# Failed");
        builder.AddComponentParameter(13, "Width", "80px");
        builder.AddAttribute(14, "Template", (RenderFragment<object>)(context => cell =>
        {
            var model = context as TestCaseEditModel;

            if (model is null) return;

            cell.OpenElement(0, "span");
            cell.AddContent(1, model.NumberFailedTests);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(15);
        builder.AddComponentParameter(16, "Title", "Actions");
        builder.AddComponentParameter(17, "Width", "75px");
        // Locked keeps the Actions column in place when the grid scrolls horizontally.
        builder.AddComponentParameter(18, "Locked", true);
        builder.AddAttribute(19, "Template", (RenderFragment<object>)ActionsTemplate);
        builder.CloseComponent();
    }

    /// <summary>
    /// Supplies the render mode used by the attribute on the class. With prerender set to false,
    /// the page runs interactively on WebAssembly and skips the static server-side first render, so
    /// its lifecycle methods run only in the browser.
    /// </summary>
    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
