/*
 * Shows a test case's failed and passed user inputs, and lets a failed input have its files viewed
 * or be turned into a story. Each time parameters are set, it reloads both input lists, the test
 * case and its suite. CreateStory stores the chosen input's id in _inputEditingId, and StorySaved
 * uses that id to link the saved story back to that input before reloading.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuareVex.Client.Pages.Storyboard;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.TestSuites;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.TestSuites;

public partial class TestCaseResultDetailsComponent : ComponentBase {
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private TestSuiteService TestSuiteService { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    [Parameter] public string TestCaseId { get; set; }
    [Parameter] public string SectionName { get; set; }
    private TestFileUploadOffcanvas TestFileUploadOffcanvas { get; set; }
    private StoryboardStoryEditOffcanvas StoryboardStoryEditOffcanvas { get; set; }
    private List<TestCaseUserInputEditModel> _testCases;
    private List<TestCaseUserInputEditModel> _testCasesPassed;
    private TestCaseEditModel _testCase;
    private TestSuiteEditModel _testSuiteEditModel;
    private TelerikGrid<TestCaseUserInputEditModel> _grid;

    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
    }

    /// <summary>
    /// The calls run one after another because the suite lookup needs _testCase.TestSuiteId, so the
    /// test case must load first.
    /// </summary>
    private async Task LoadData() {
        _testCases = await TestSuiteService.GetTestCaseFailedInputs(TestCaseId);
        _testCasesPassed = await TestSuiteService.GetTestCasePassedInputs(TestCaseId);
        _testCase = await TestSuiteService.GetTestCase(TestCaseId);
        _testSuiteEditModel = await TestSuiteService.GetById(_testCase.TestSuiteId);
    }

    private async Task ViewFiles(TestCaseUserInputEditModel model) {
        if (TestFileUploadOffcanvas == null) return;
        await TestFileUploadOffcanvas.ShowAsync(model.TestCaseId, model.Id, true);
    }
    
    private string _inputEditingId;
    private async Task CreateStory(TestCaseUserInputEditModel model) {
        if (StoryboardStoryEditOffcanvas == null) return;
        // Kept so that StorySaved knows which input the new story belongs to.
        _inputEditingId = model.Id;
        // Passes the suite's project id and the input's current StoryId. The title is prefilled
        // from the section and test case name, and the description from the reporter's name and
        // comment.
        await StoryboardStoryEditOffcanvas.AddEditAsync(
            "details",
            model.StoryId,
            "be850e74-3993-4922-b0cc-818481aa80f8",
            null,
            null,
            null,
            null,
            _testSuiteEditModel.ProjectId,
            $"Failed Test: {SectionName} > {_testCase.Name} ",
            model.UserName + " reported: " + model.Comment,
            null);
    }

    private async Task StorySaved(ProjectStoryEditModel obj) {
        foreach (var testCaseUserInputEditModel in _testCases) {

            // Only the edited input is changed, and only while it has no story, so an input that
            // already has a story is not relinked and its files are not attached again.
            if (testCaseUserInputEditModel.Id == _inputEditingId && testCaseUserInputEditModel.StoryId == null) {
                testCaseUserInputEditModel.StoryId = obj.EpicStoryId;
                await TestSuiteService.UpdateTestCaseUserInput(testCaseUserInputEditModel);
                await TestSuiteService.AttachFilesFromInputToStory(testCaseUserInputEditModel.Id, obj.EpicStoryId);
            }
            
        }
        // Reloads from the service so the lists reflect the stored state after the updates.
        await LoadData();
        StateHasChanged();
    }
    
    private void StoryDeleted(string storyId) {
        foreach (var testCaseUserInputEditModel in _testCases) {
            // Clears the link on the first input that points to the deleted story, then leaves the
            // method.
            if (testCaseUserInputEditModel.StoryId == storyId) {
                testCaseUserInputEditModel.StoryId = null;
                return;
            }
        }
        StateHasChanged();
    }

}
