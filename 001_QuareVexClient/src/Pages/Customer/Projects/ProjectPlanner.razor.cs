/*
 * A routed Blazor page that loads a customer project by the id in its route, then that project's
 * epics with their stories. It shows one card column for each selected epic, and in those columns
 * stories can be quick-added, edited, deleted or dragged to another epic. Initialization goes
 * through LoadPlanner, which fetches the project before the epics because LoadEpics reads the
 * project's id. LoadEpics rebuilds the epic list and the dropdown items and is the shared refresh
 * after changes, while the list of shown epic ids is filled once and then kept. Child offcanvas
 * and modal components are captured by reference while rendering and raise callbacks that lead
 * back into LoadEpics or LoadPlanner, and users who fail the "Customer User" policy are sent to
 * the root URL.
 */
using System.Linq.Expressions;
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Plk.Blazor.DragDrop;
using QuareVex.Client.Components.Customers.Projects;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Customers.Projects;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Pages.Customer.Projects;

/// <summary>
/// The route segment binds to ProjectId, and the nested attribute class at the end of this type
/// sets the render mode.
/// </summary>
[Layout(typeof(MainLayout))]
[Microsoft.AspNetCore.Components.Route("/customer/projects/projectplanner/{ProjectId}")]
[ProjectPlanner.NoPrerenderWebAssemblyRenderMode]
public class ProjectPlanner : ComponentBase
{
	[Inject] private IHxMessengerService MessengerService { get; set; }
	[Inject] private CustomerProjectService CustomerProjectService { get; set; }
	[Inject] private StateContainer StateContainer { get; set; }
	[Inject] private IAuthorizationService AuthService { get; set; }
	/// <summary>
	/// While this is null, LoadPlanner loads nothing and the page keeps showing its loader.
	/// </summary>
	[Parameter] public string ProjectId { get; set; }

	/// <summary>
	/// Stays null until LoadProject returns. The render checks it together with _projectEpics to
	/// choose between the planner and the loader.
	/// </summary>
	private CustomerProjectDetailsModel _projectModel { get; set; }

	/// <summary>
	/// Replaced as a whole by each LoadEpics call rather than edited in place.
	/// </summary>
	private List<CustomerProjectEpicViewModel> _projectEpics { get; set; }

	/// <summary>
	/// Rebuilt from scratch on every LoadEpics, so it mirrors _projectEpics item for item and in
	/// the same order.
	/// </summary>
	private List<DropdownItem> _epicDropdownItems;
	/// <summary>
	/// Ids of the epics whose columns are shown. It is null until the first LoadEpics fills it with
	/// every epic id, and after that only the multi-select and HandleEpicAdded change it, so a
	/// selection survives reloads. For example, with epics A, B and C loaded it becomes [A,B,C]; if
	/// the user deselects B it is [A,C], and it is still [A,C] after a story save reloads the
	/// epics.
	/// </summary>
	private List<string> _epicIdsToDisplay;

	/// <summary>
	/// Assigned by the reference capture when the planner branch renders, so it is null until the
	/// project and epics have loaded.
	/// </summary>
	private ProjectEpicEditOffcanvas _epicEditOffcanvas;

	/// <summary>
	/// Passes null as the epic id, whereas EditEpic passes an existing one.
	/// </summary>
	private async Task AddEpic()
	{
		await _epicEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, null);
	}

	protected override async Task OnInitializedAsync()
	{
		// The base call runs before the load, so the page first renders with the loader while the
		// fetches are awaited.
		await base.OnInitializedAsync();

		await LoadPlanner();
	}

	/// <summary>
	/// The order matters: the project must be loaded first because LoadEpics dereferences
	/// _projectModel. If either ProjectId or the fetched project is null, the epics are never
	/// requested.
	/// </summary>
	private async Task LoadPlanner()
	{
		if (ProjectId != null)
			await LoadProject();

		if (_projectModel != null)
			await LoadEpics();
	}

	/// <summary>
	/// A deletion reloads the project as well as the epics, unlike the other handlers, which reload
	/// only the epics.
	/// </summary>
	private async Task OnStoryDeleted()
	{
		await LoadPlanner();
	}

	private async Task LoadProject()
	{
		_projectModel = await CustomerProjectService.GetProjectDetailsModel(ProjectId);
	}

	/// <summary>
	/// The new epic's id is added before the reload so that its column appears, while earlier
	/// selections stay as they are. If the list has not been filled yet, ?. skips the add and
	/// LoadEpics fills the list with every id, including the new one.
	/// </summary>
	private async Task HandleEpicAdded(ProjectEpic model)
	{
		_epicIdsToDisplay?.Add(model.Id);
		await LoadEpics();
	}

	/// <summary>
	/// The given story is not used; the handler simply reloads every epic.
	/// </summary>
	private async Task HandleStoryAdded(ProjectStory model)
	{
		await LoadEpics();
	}
    
	private async Task LoadEpics()
	{
		// Requires _projectModel to be set, since it is read without a null check.
		_projectEpics = await CustomerProjectService.GetProjectEpics(_projectModel.ProjectId);
        
		// Builds one dropdown entry per epic, in the order the service returned them, with EpicId
		// as the value and Name as the text.
		_epicDropdownItems = new();
		foreach (var epic in _projectEpics)
		{
			_epicDropdownItems.Add(new()
			{
				Value = epic.EpicId,
				Name = epic.Name
			});
		}

		// Fills the list only on the first load, so later reloads do not undo what the user
		// selected.
		if (_epicIdsToDisplay == null)
			_epicIdsToDisplay = _projectEpics.Select(x => x.EpicId).ToList();
	}

	private ProjectStoryEditOffcanvas _storyEditOffcanvas;
	/// <summary>
	/// Passes the column's epic id with a null story id, whereas EditStory passes an existing story
	/// id.
	/// </summary>
	private async Task AddStory(string epicId)
	{
		await _storyEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, epicId, null);
	}
    
	private async Task EditStory(CustomerProjectStoryViewModel storyModel)
	{
		// If storyModel is null, both the epic id and the story id passed on are null.
		await _storyEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, storyModel?.EpicId, storyModel?.StoryId);
	}

	private async Task EditEpic(string epicId)
	{
		await _epicEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, epicId);
	}

	/// <summary>
	/// Copies every editable field of the dropped story but sets EpicId to the target column's
	/// epic, so the update moves the story to that epic while keeping its name, description,
	/// priority and active flag.
	/// </summary>
	private async Task HandleStoryDrop(CustomerProjectStoryViewModel model, string targetEpicId)
	{
		CustomerProjectStoryEditModel editModel = new CustomerProjectStoryEditModel
		{
			Name = model.Name,
			Description = model.Description,
			EpicStoryId = model.StoryId,
			IsActive = model.IsActive,
			ProjectId = model.ProjectId,
			EpicId = targetEpicId,
			PriorityId = model.PriorityId
		};
        
		var result = await CustomerProjectService.UpdateProjectEpicStory(editModel);
        
		// Only exactly 200 counts as success; any other status, including another 2xx, shows the
		// error and skips the reload.
		if (result.StatusCode == HttpStatusCode.OK)
		{
			MessengerService.AddInformation("Story updated successfully");
			await LoadEpics();
		}
		else
		{
			MessengerService.AddError("Story update failed");
		}
	}

	private ProjectStoryDeleteModal _storyDeleteModal;

	/// <summary>
	/// Runs on every keydown in the quick-add box and acts only on the two Enter keys, matched by
	/// physical key code. The story is created with only a project, an epic and a name, so its
	/// other fields keep their model defaults.
	/// </summary>
	private async Task QuickAddEnter(KeyboardEventArgs e, string epicId, string projectId, string storyText)
	{
		if (e.Code == "Enter" || e.Code == "NumpadEnter")
		{
			CustomerProjectStoryEditModel editModel = new CustomerProjectStoryEditModel
			{
				ProjectId = projectId,
				EpicId = epicId,
				Name = storyText
			};
			
			var result = await CustomerProjectService.CreateProjectEpicStory(editModel);
			
			if (result.StatusCode == HttpStatusCode.OK)
			{
				MessengerService.AddInformation("Story added successfully");
				await LoadEpics();
			}
			else
			{
				MessengerService.AddError("Story add failed");
			}
		}
	}

	/// <summary>
	/// The integer in each builder call is the sequence number that Blazor's diff uses to match
	/// frames between renders. Each call site keeps one fixed number, even inside loops, so a newly
	/// added call needs its own new number in order instead of renumbering the rest.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TelerikLayout>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
		{
			// The sc-card-body rule removes padding from the epic card bodies, which get that
			// class through BodyCssClass further down.
			layoutBuilder.AddMarkupContent(2, "<style>\n        .sc-card-body {\n            padding: 0px !important;\n        }\n\n        ::placeholder {\n            color: #ced4da !important;\n            opacity: 1; /* Firefox */\n        }\n\n        ::-ms-input-placeholder { /* Edge 12 -18 */\n            color: #ced4da !important;\n        }\n    </style>\n    ");
			layoutBuilder.OpenComponent<AuthorizeView>(3);
			layoutBuilder.AddComponentParameter(4, "Policy", "Customer User");
			layoutBuilder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder =>
			{
				// After its await, LoadEpics sets _projectEpics, the dropdown items and the shown
				// ids without yielding. So whenever a render sees _projectEpics set, the other two
				// are set as well.
				if (_projectModel != null && _projectEpics != null)
				{
					authorizedBuilder.OpenComponent<EnvironmentPageTitle>(6);
					authorizedBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(titleBuilder =>
					{
						titleBuilder.AddContent(8, "Project Planner - ");
						titleBuilder.AddContent(9, "Spark");
					}));
					authorizedBuilder.CloseComponent();

					authorizedBuilder.OpenElement(11, "div");
					authorizedBuilder.AddAttribute(12, "class", "row");
					authorizedBuilder.OpenElement(13, "div");
					authorizedBuilder.AddAttribute(14, "class", "col-md");
					authorizedBuilder.OpenComponent<HxBreadcrumb>(15);
					authorizedBuilder.AddComponentParameter(16, "Divider", ">");
					authorizedBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(breadcrumbBuilder =>
					{
						breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(18);
						breadcrumbBuilder.AddComponentParameter(19, "Href", "/customer");
						breadcrumbBuilder.AddComponentParameter(20, "Text", "Home");
						breadcrumbBuilder.CloseComponent();

						breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(22);
						breadcrumbBuilder.AddComponentParameter(23, "Href", "/customer/projects");
						breadcrumbBuilder.AddComponentParameter(24, "Text", "Projects");
						breadcrumbBuilder.CloseComponent();

						breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(26);
						breadcrumbBuilder.AddComponentParameter(27, "Text", _projectModel.ProjectName);
						// Links back to the project's own page, built from its id.
						breadcrumbBuilder.AddComponentParameter(28, "Href", "/customer/projects/" + _projectModel.ProjectId);
						breadcrumbBuilder.CloseComponent();

						breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(30);
						breadcrumbBuilder.AddComponentParameter(31, "Text", "Project Planner");
						breadcrumbBuilder.AddComponentParameter(32, "Active", true);
						breadcrumbBuilder.CloseComponent();
					}));
					authorizedBuilder.CloseComponent();
					authorizedBuilder.CloseElement();
					authorizedBuilder.CloseElement();

					authorizedBuilder.OpenElement(34, "div");
					authorizedBuilder.AddAttribute(35, "class", "row");
					authorizedBuilder.OpenElement(36, "div");
					authorizedBuilder.AddAttribute(37, "class", "col-md-4");
					// Two-way bound to _epicIdsToDisplay. AutoSort is off, so the options keep the
					// order the service returned.
					authorizedBuilder.OpenComponent<HxMultiSelect<string, DropdownItem>>(38);
					authorizedBuilder.AddComponentParameter(39, "Data", (IEnumerable<DropdownItem>)_epicDropdownItems);
					authorizedBuilder.AddComponentParameter(40, "AutoSort", false);
					authorizedBuilder.AddComponentParameter(41, "TextSelector", new Func<DropdownItem, string>(p => p.Name));
					authorizedBuilder.AddComponentParameter(42, "ValueSelector", new Func<DropdownItem, string>(p => p.Value));
					authorizedBuilder.AddComponentParameter(43, "EmptyText", "-view epics-");
					authorizedBuilder.AddComponentParameter(44, "NullDataText", "Loading epics...");
					authorizedBuilder.AddComponentParameter(45, "Value", _epicIdsToDisplay);
					// Replaces the field with the list the component hands back rather than
					// editing the old list in place. HandleEpicAdded then adds to whichever list
					// is current.
					authorizedBuilder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, new Action<List<string>>(value => { _epicIdsToDisplay = value; })));
					authorizedBuilder.AddComponentParameter(47, "ValueExpression", (Expression<Func<List<string>>>)(() => _epicIdsToDisplay));
					authorizedBuilder.CloseComponent();
					authorizedBuilder.CloseElement();

					authorizedBuilder.OpenElement(49, "div");
					authorizedBuilder.AddAttribute(50, "class", "col-md-8");
					authorizedBuilder.AddAttribute(51, "style", "padding-top: 3px;");
					authorizedBuilder.OpenComponent<HxButton>(52);
					authorizedBuilder.AddComponentParameter(53, "Size", (ButtonSize?)ButtonSize.Small);
					authorizedBuilder.AddComponentParameter(54, "Text", "New Epic");
					authorizedBuilder.AddComponentParameter(55, "Color", (ThemeColor?)ThemeColor.Primary);
					authorizedBuilder.AddComponentParameter(56, "Icon", (IconBase)BootstrapIcon.PlusCircle);
					authorizedBuilder.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(AddEpic)));
					authorizedBuilder.CloseComponent();
					authorizedBuilder.CloseElement();
					authorizedBuilder.CloseElement();

					authorizedBuilder.OpenElement(59, "div");
					authorizedBuilder.AddAttribute(60, "class", "row");
					// The fixed height and horizontal overflow let many 400px epic columns scroll
					// sideways inside the viewport.
					authorizedBuilder.AddAttribute(61, "style", "overflow-x: auto; margin-top: 20px; height: calc(100vh - 125px)");
					authorizedBuilder.OpenComponent<Telerik.Blazor.Components.TelerikGridLayout>(62);
					authorizedBuilder.AddComponentParameter(63, "RowSpacing", "6px");
					authorizedBuilder.AddComponentParameter(64, "ColumnSpacing", "10px");
					authorizedBuilder.AddComponentParameter(65, "Class", "grid-layout");
					// Declares a single row, which every epic card below occupies.
					authorizedBuilder.AddAttribute(66, "GridLayoutRows", (RenderFragment)(rowsBuilder =>
					{
						rowsBuilder.OpenComponent<Telerik.Blazor.Components.GridLayoutRow>(67);
						rowsBuilder.CloseComponent();
					}));
					authorizedBuilder.AddAttribute(68, "GridLayoutColumns", (RenderFragment)(columnsBuilder =>
					{
						// The columns and the items use the same filter over _projectEpics, so
						// their counts match and their order follows _projectEpics, not the order
						// of selection. For example, with epics [A,B,C] and the selection [C,A],
						// the columns are A and then C.
						foreach (var displayedEpic in _projectEpics.Where(x => _epicIdsToDisplay.Contains(x.EpicId)))
						{
							columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridLayoutColumn>(69);
							columnsBuilder.AddComponentParameter(70, "Width", "400px");
							columnsBuilder.CloseComponent();
						}
					}));
					authorizedBuilder.AddAttribute(71, "GridLayoutItems", (RenderFragment)(itemsBuilder =>
					{
						foreach (var epic in _projectEpics.Where(x => _epicIdsToDisplay.Contains(x.EpicId)))
						{
							itemsBuilder.OpenComponent<Telerik.Blazor.Components.GridLayoutItem>(72);
							itemsBuilder.AddComponentParameter(73, "Row", (int?)0);
							itemsBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(itemBuilder =>
							{
								itemBuilder.OpenComponent<HxCard>(75);
								itemBuilder.AddComponentParameter(76, "style", "height: calc(100vh - 160px)");
								itemBuilder.AddComponentParameter(77, "BodyCssClass", "sc-card-body");
								itemBuilder.AddAttribute(78, "HeaderTemplate", (RenderFragment)(headerBuilder =>
								{
									headerBuilder.OpenElement(79, "div");
									headerBuilder.AddAttribute(80, "class", "d-flex w-100 justify-content-between");
									headerBuilder.OpenElement(81, "h5");
									headerBuilder.AddAttribute(82, "style", "overflow: hidden; text-overflow: ellipsis; white-space: nowrap;");
									headerBuilder.AddContent(83, epic.Name);
									headerBuilder.CloseElement();

									headerBuilder.OpenElement(85, "div");
									headerBuilder.OpenComponent<HxTooltip>(86);
									headerBuilder.AddComponentParameter(87, "Text", "Edit Epic");
									headerBuilder.AddAttribute(88, "ChildContent", (RenderFragment)(tooltipBuilder =>
									{
										tooltipBuilder.OpenComponent<HxIcon>(89);
										tooltipBuilder.AddComponentParameter(90, "Icon", (IconBase)BootstrapIcon.PencilFill);
										tooltipBuilder.AddComponentParameter(91, "style", "cursor: pointer; margin-left: 8px;");
										// Each foreach iteration has its own epic variable, so
										// every icon's lambda edits the epic of its own column.
										tooltipBuilder.AddComponentParameter(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => EditEpic(epic?.EpicId))));
										tooltipBuilder.CloseComponent();
									}));
									headerBuilder.CloseComponent();
									headerBuilder.AddMarkupContent(93, " ");
									headerBuilder.OpenComponent<HxTooltip>(94);
									headerBuilder.AddComponentParameter(95, "Text", "Add Story to Epic");
									headerBuilder.AddAttribute(96, "ChildContent", (RenderFragment)(tooltipBuilder =>
									{
										tooltipBuilder.OpenComponent<HxIcon>(97);
										tooltipBuilder.AddComponentParameter(98, "Icon", (IconBase)BootstrapIcon.PlusCircle);
										tooltipBuilder.AddComponentParameter(99, "style", "cursor: pointer; margin-left: 8px;");
										tooltipBuilder.AddComponentParameter(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => AddStory(epic?.EpicId))));
										tooltipBuilder.CloseComponent();
									}));
									headerBuilder.CloseComponent();
									headerBuilder.CloseElement();
									headerBuilder.CloseElement();
								}));
								itemBuilder.AddAttribute(101, "BodyTemplate", (RenderFragment)(bodyBuilder =>
								{
									bodyBuilder.OpenElement(102, "div");
									bodyBuilder.AddAttribute(103, "class", "bg-body-secondary");
									bodyBuilder.AddAttribute(104, "style", "padding: 6px;");
									bodyBuilder.OpenComponent<HxInputText>(105);
									// With OnChange, the typed text reaches epic.QuickAddStoryName
									// on the change event, not on each keystroke. Each column
									// keeps its own draft on its epic view model.
									bodyBuilder.AddComponentParameter(106, "BindEvent", BindEvent.OnChange);
									bodyBuilder.AddComponentParameter(107, "Placeholder", "Add Story...");
									// The story name is read from the epic's QuickAddStoryName at
									// the moment the key event is handled.
									bodyBuilder.AddComponentParameter(108, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, new Func<KeyboardEventArgs, Task>(e => QuickAddEnter(e, epic.EpicId, epic.ProjectId, epic.QuickAddStoryName))));
									bodyBuilder.AddComponentParameter(109, "Value", epic.QuickAddStoryName);
									bodyBuilder.AddComponentParameter(110, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => { epic.QuickAddStoryName = value; })));
									bodyBuilder.AddComponentParameter(111, "ValueExpression", (Expression<Func<string>>)(() => epic.QuickAddStoryName));
									bodyBuilder.CloseComponent();
									bodyBuilder.CloseElement();

									bodyBuilder.OpenElement(113, "div");
									bodyBuilder.AddAttribute(114, "style", "height: calc(100vh - 333px);overflow-y: auto; padding: 8px;");
									bodyBuilder.OpenComponent<Dropzone<CustomerProjectStoryViewModel>>(115);
									// The dropzone is given the epic's own Stories list as its
									// items.
									bodyBuilder.AddComponentParameter(116, "Items", (IList<CustomerProjectStoryViewModel>)epic.Stories);
									// The drop is tied to this column's epic, which becomes the
									// story's new EpicId in HandleStoryDrop.
									bodyBuilder.AddComponentParameter(117, "OnItemDrop", EventCallback.Factory.Create<CustomerProjectStoryViewModel>(this, new Func<CustomerProjectStoryViewModel, Task>(async item => await HandleStoryDrop(item, epic?.EpicId))));
									bodyBuilder.AddComponentParameter(118, "Class", "h-100");
									bodyBuilder.AddAttribute(119, "ChildContent", (RenderFragment<CustomerProjectStoryViewModel>)(story => storyBuilder =>
									{
										storyBuilder.OpenComponent<CustomerProjectStoryComponent>(120);
										storyBuilder.AddComponentParameter(121, "StoryModel", story);
										// Opens the delete modal for the story. Its StoryDeleted
										// callback, wired below, leads to a full reload.
										storyBuilder.AddComponentParameter(122, "OnDeleteClick", EventCallback.Factory.Create<string>(this, new Func<string, Task>(storyId => _storyDeleteModal.Show(storyId))));
										storyBuilder.AddComponentParameter(123, "OnEditClick", EventCallback.Factory.Create(this, new Func<Task>(() => EditStory(story))));
										storyBuilder.CloseComponent();
									}));
									bodyBuilder.CloseComponent();
									bodyBuilder.CloseElement();
								}));
								itemBuilder.CloseComponent();
							}));
							itemsBuilder.CloseComponent();
						}
					}));
					authorizedBuilder.CloseComponent();
					authorizedBuilder.CloseElement();

					authorizedBuilder.OpenComponent<ProjectEpicEditOffcanvas>(125);
					authorizedBuilder.AddComponentParameter(126, "EpicAdded", EventCallback.Factory.Create<ProjectEpic>(this, new Func<ProjectEpic, Task>(HandleEpicAdded)));
					authorizedBuilder.AddComponentReferenceCapture(127, value => _epicEditOffcanvas = (ProjectEpicEditOffcanvas)value);
					authorizedBuilder.CloseComponent();

					authorizedBuilder.OpenComponent<ProjectStoryEditOffcanvas>(129);
					// StorySaved carries a string, but this handler ignores it and reloads every
					// epic.
					authorizedBuilder.AddComponentParameter(130, "StorySaved", EventCallback.Factory.Create<string>(this, new Func<Task>(LoadEpics)));
					authorizedBuilder.AddComponentReferenceCapture(131, value => _storyEditOffcanvas = (ProjectStoryEditOffcanvas)value);
					authorizedBuilder.CloseComponent();

					authorizedBuilder.OpenComponent<ProjectStoryDeleteModal>(133);
					// A deletion calls OnStoryDeleted, which reloads both the project and the
					// epics.
					authorizedBuilder.AddComponentParameter(134, "StoryDeleted", EventCallback.Factory.Create(this, new Func<Task>(OnStoryDeleted)));
					authorizedBuilder.AddComponentReferenceCapture(135, value => _storyDeleteModal = (ProjectStoryDeleteModal)value);
					authorizedBuilder.CloseComponent();
				}
				else
				{
					// Shown while the project or the epics are null, including when the route id
					// or the fetched project is null, in which case nothing more is loaded.
					authorizedBuilder.OpenComponent<Telerik.Blazor.Components.TelerikLoaderContainer>(136);
					authorizedBuilder.AddComponentParameter(137, "Visible", true);
					authorizedBuilder.AddComponentParameter(138, "Text", "Loading Project...");
					authorizedBuilder.CloseComponent();
				}
			}));
			layoutBuilder.AddAttribute(139, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
			{
				// Users who fail the policy are sent to the site root.
				notAuthorizedBuilder.OpenComponent<RedirectTo>(140);
				notAuthorizedBuilder.AddComponentParameter(141, "Url", "/");
				notAuthorizedBuilder.CloseComponent();
			}));
			layoutBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
	{
		/// <summary>
		/// Passing false turns off prerendering, so the page is not first rendered on the server
		/// and the load in OnInitializedAsync runs only in the browser.
		/// </summary>
		public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
	}
}
