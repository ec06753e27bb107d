/*
 * Code-behind for an offcanvas panel that adds, edits and deletes a section of a test suite. A
 * parent calls AddEdit with a suite id and an optional section id. LoadData then fetches the
 * section, or builds a blank one tied to that suite, and rebuilds the EditContext before the panel
 * opens. Saving validates the form and then sends an add or an update, depending on whether the
 * model has an Id. A successful save or delete hides the panel and raises ModalClosed.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Shared.Models.TestSuites;

namespace QuareVex.Client.Pages.TestSuites;
[Authorize]
[Layout(typeof(MainLayout))]
public partial class TestCaseSectionEditModal
{
    private TestCaseSectionEditModel TestCaseSectionEditModel { get; set; } = new TestCaseSectionEditModel();

    private bool _saving;
    private string _persistentTabId = "details";
    private List<string> _additionalErrors = new List<string>();
    private HxOffcanvas _addEditTestCaseSectionModal = null!;
    private string _testSuiteId = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private TestSuiteService TestSuiteService { get; set; } = null!;

    [Inject]
    private ProjectService ProjectService { get; set; } = null!;

    [Inject]
    private ApplicationService ApplicationService { get; set; } = null!;

    [Inject]
    private ClientService ClientService { get; set; } = null!;

    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; } = null!;
	[Parameter]
	public EventCallback ModalClosed { get; set; }
	private string Title => IsNew ? "Add Section" : "Edit Section";
    /// <summary>
    /// The Title and the choice between add and update both depend on whether the model's Id is
    /// null.
    /// </summary>
    private bool IsNew => TestCaseSectionEditModel?.Id == null;
	public bool shouldsubmit { get; set; } = false;
	public bool entersubmit { get; set; } = false;
	private EditContext EditContext { get; set; } = null!;

	protected override async Task OnInitializedAsync()
    {
    }

    private async Task OnValidSubmit()
    {
        _saving = true;
        _additionalErrors.Clear();

		var result = IsNew ? await TestSuiteService.AddSection(TestCaseSectionEditModel) : await TestSuiteService.UpdateSection(TestCaseSectionEditModel);

		if (result.HttpResponseMessage.IsSuccessStatusCode)
		{
			// The model is reloaded with the returned data as its id, so the form shows the stored
			// section.
			await LoadData(result.Data);
		}
		else
		{
			// The returned list replaces the earlier errors, and SaveAndClose checks it to decide
			// whether to close.
			_additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, result);
		}
		_saving = false;
	}
	private async Task SaveAndClose()
	{
		// The EditContext exists only after LoadData has run, so saving does nothing before
		// AddEdit.
		if (EditContext == null)
			return;

		bool isValid = EditContext.Validate();

		if (isValid)
		{
			shouldsubmit = true;
			await OnValidSubmit();
			// OnValidSubmit replaces the error list, so an empty list and no field message here
			// mean the save succeeded and the panel may close. On failure it stays open to show the errors.
			if ((_additionalErrors == null || _additionalErrors.Count == 0) && !EditContext.GetValidationMessages().Any())
				await HandleCloseClick();
		}
	}

	protected async Task LoadData(string? id = null)
    {
		// With no id, or when the lookup returns null, a blank model bound to the stored suite id
		// is used.
		TestCaseSectionEditModel = id != null ? await TestSuiteService.GetSectionById(id) ?? new TestCaseSectionEditModel() { TestSuiteId = _testSuiteId } : new TestCaseSectionEditModel() { TestSuiteId = _testSuiteId };

		// A new EditContext for each model drops the validation messages left from the previous
		// one.
		EditContext = new EditContext(TestCaseSectionEditModel);

		StateHasChanged();
    }

    public async Task AddEdit(string testSuiteId, string? id = null)
    {
        _testSuiteId = testSuiteId;

		// The suite id is kept even when the panel reference is not yet set, but then nothing
		// loads or opens.
		if (_addEditTestCaseSectionModal == null)
            return;

        _additionalErrors.Clear();

        await LoadData(id);

        await _addEditTestCaseSectionModal.ShowAsync();
    }

	public void PreventSubmit(KeyboardEventArgs ev)
	{
		if (ev.Key == "Enter")
		{
			entersubmit = true;
		}
	}

	/// <summary>
	/// After Enter was pressed, this submit gets shouldsubmit false and the flag resets. A later
	/// click then gets true, so only one submit is affected.
	/// </summary>
	public void ShouldISubmit()
	{
		if (entersubmit)
			shouldsubmit = false;
		else
			shouldsubmit = true;

		entersubmit = false;

	}

	private async Task Delete()
    {
		_additionalErrors.Clear();

		// Nothing is deleted unless the user confirms.
		if (await MessageBox.ConfirmAsync("Delete Test Case Section", $"Are you sure you want to delete section {TestCaseSectionEditModel.Name}?"))
		{
			var result = await TestSuiteService.DeleteSection(TestCaseSectionEditModel.Id);

			if (result.HttpResponseMessage.IsSuccessStatusCode)
			{
				await HandleCloseClick();
			}
			else
			{
				// On failure the panel stays open and shows the server's errors.
				_additionalErrors = result.AdditionalErrors;
			}
		}

	}

    private async Task HandleCloseClick()
    {
		if (_addEditTestCaseSectionModal == null)
            return;

        await _addEditTestCaseSectionModal.HideAsync();
        // ModalClosed fires after the panel is hidden.
        await ModalClosed.InvokeAsync();
    }
}
