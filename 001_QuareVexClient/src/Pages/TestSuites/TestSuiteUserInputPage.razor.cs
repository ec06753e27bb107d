/*
 * Shows the signed-in user one test suite so they can mark each test case passed or failed,
 * comment on it, attach files and then complete the whole suite. Every time parameters are set,
 * LoadData fetches the suite by TestSuiteId. If the suite is already completed or past its end
 * date, a message box is shown and the page redirects to the list. Each pass/fail choice or
 * comment is sent to the service right away. CompleteTestSuite runs a chain of confirmations
 * before asking the service to mark the suite complete.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Shared.Models.TestSuites;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.TestSuites;

[Authorize]
[Layout(typeof(MainLayout))]
public partial class TestSuiteUserInputPage : ComponentBase
{
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }
    [Inject]
    private TestSuiteService TestSuiteService { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }
    [Parameter]
    public string TestSuiteId { get; set; }
    /// <summary>
    /// Starts true and is cleared once the first load finishes or decides to redirect.
    /// </summary>
    private bool _initialLoad = true;
    private int CurrentPage { get; set; } = 1;
    private TestSuiteModel TestSuiteModel { get; set; } = new();
    /// <summary>
    /// AddFile does nothing while this reference is null.
    /// </summary>
    private TestFileUploadOffcanvas TestFileUploadOffcanvas { get; set; }

    protected override async Task OnInitializedAsync()
    {

    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Runs on first load and again whenever TestSuiteId changes, so the page always reflects the
    /// current suite.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
        _initialLoad = false;
    }

    protected async Task LoadData()
    {
        TestSuiteModel = await TestSuiteService.GetTestCases(TestSuiteId);

        // The completed check runs before the expiry check. StateHasChanged renders the page
        // before the modal is awaited, and the return skips the final render.
        if (TestSuiteModel.IsUserCompleted)
        {
            _initialLoad = false;
            StateHasChanged();
            
            await MessageBox.ShowAsync("Test is completed", "This Test is already completed.");
            
            NavigationManager.NavigateTo("/TestSuites", false, false);
            return;
        }

        // A null EndDateUtc means no deadline. An end time equal to the current UTC time already
        // counts as expired.
        if (TestSuiteModel.EndDateUtc != null && TestSuiteModel.EndDateUtc <= DateTime.UtcNow)
        {
            _initialLoad = false;
            StateHasChanged();
            
            await MessageBox.ShowAsync("Test is expired", "This Test is past its scheduled time frame and can no longer be completed.");

            NavigationManager.NavigateTo("/TestSuites", false, false);
            return;
        }

        StateHasChanged();
    }

    private async Task MarkCompleted(string id = null)
    {
        
    }

    private async Task AddFile(TestCaseEditModel model)
    {
        if (TestFileUploadOffcanvas == null)
        {
            return;
        }

        await TestFileUploadOffcanvas.ShowAsync(model.Id);
    }

    /// <summary>
    /// The local model is updated first so the page matches the choice. A null value clears the
    /// result, and only the pass/fail field is sent to the service.
    /// </summary>
    private async Task SaveTestInput(TestCaseEditModel model, bool? testValue)
    {
        model.IsPassed = testValue;
        
        await TestSuiteService.UpdateTestCaseUserInputPassFail(new TestCaseUserInputEditModel()
        {
            TestCaseId = model.Id,
            IsPassed = testValue
        });
    }

    private async Task SaveTestComment(TestCaseEditModel model, string comment)
    {
        model.Comment = comment;
        
        await TestSuiteService.UpdateTestCaseUserInputComment(new TestCaseUserInputEditModel()
        {
            TestCaseId = model.Id,
            Comment = model.Comment
        });
    }

    /// <summary>
    /// After saving the comment, the whole suite is reloaded, which also repeats the completed and
    /// expired checks.
    /// </summary>
    private async Task UpdateItem(GridCommandEventArgs args)
    {
        var model = (TestCaseEditModel)args.Item;
        await SaveTestComment(model, model.Comment);
        await LoadData();
    }

    private async Task CompleteTestSuite()
    {
        // These warnings can be overridden; each Cancel stops the process. The order is untested
        // cases first, then failed cases without evidence, then final consent. For example, a case
        // with IsPassed false, a blank comment and 0 files triggers the second prompt.
        if (TestSuiteModel.TestCaseSections.SelectMany(s => s.TestCases.Where(x => x.IsPassed == null)).Any())
        {
            if (!await MessageBox.ConfirmAsync("Incomplete Tests", "You have tests that you haven't completed.  Are you sure you want to continue?"))
            {
                return;
            }
        }
        
        if (TestSuiteModel.TestCaseSections.SelectMany(s => s.TestCases.Where(x => x.IsPassed == false && string.IsNullOrWhiteSpace(x.Comment) && x.NumberOfFiles == 0)).Any())
        {
            if (!await MessageBox.ConfirmAsync("Missing Information", "You have failed tests that don't contain either a comment or a file.  The more information you can share with us the better.  Are you sure you want to continue?"))
            {
                return;
            }
        }
        
        if (!await MessageBox.ConfirmAsync("Complete Testing", "By completing this test plan, you are saying that the features marked as passed are working to the best of your knowledge and any issues you reported will be relayed to the team to review and task out as needed.  Continue?"))
        {
            return;
        }

        // The page navigates away only on a success status. Otherwise it stays open with an error
        // message, so the user can try again.
        var result = await TestSuiteService.MarkTestSuiteAsComplete(TestSuiteModel.Id);
        
        if (result.IsSuccessStatusCode)
        {
            NavigationManager.NavigateTo("/TestSuites", false, false);
        }
        else
        {
            MessengerService.AddError("Failed to mark test as completed");
        }
    }
}
