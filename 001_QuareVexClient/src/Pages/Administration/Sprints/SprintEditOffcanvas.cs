/*
 * An offcanvas form for adding, editing, closing and deleting a sprint, shown only to users who
 * pass the Permissions.Sprints.Edit policy. A parent calls AddEditAsync, with a sprint id to edit
 * or none to add. That call loads the latest sprint and the model, proposes a name and dates for a
 * new sprint, and then opens the panel. Save runs EditForm validation and then OnValidSubmit,
 * which creates or updates the sprint through SprintService. Delete asks for confirmation first.
 * After a successful save or delete the panel hides and OffcanvasClosed is raised. Server errors
 * that belong to no single field are kept in _additionalErrors and listed above the card.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Administration.Sprints
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Havit.Blazor.Components.Web;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.CompilerServices;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.SignalR.Client;
    using QuareVex.Shared.Entities;
    using QuareVex.Shared.Models.Sprints;
    using QuareVex.Client.Layouts;
    using QuareVex.Client.Services;
    using QuareVex.Client.Services.Api;
    using QuareVex.Client.Services.Api.Sprints;
    using QuareVex.Client.Components.Generic;
    using QuareVex.Client.Helpers;

    [SprintEditOffcanvas.WebAssemblyRenderModeAttribute]
    public class SprintEditOffcanvas : ComponentBase
    {
        /// <summary>
        /// Set by the component reference capture when the Authorized branch renders. AddEditAsync,
        /// OnValidSubmit, DeleteAsync and Cancel all show or hide the panel through it, so they
        /// depend on that branch having rendered.
        /// </summary>
        private HxOffcanvas _editOffcanvas;
        /// <summary>
        /// The form's model. It is null until LoadDataAsync first runs, and while it is null the
        /// body renders nothing. Each load replaces it, so edits from an earlier opening are
        /// dropped.
        /// </summary>
        private SprintEditModel _sprintModel;
        /// <summary>
        /// The result of SprintService.GetLatestSprint. It seeds the defaults for a new sprint, and
        /// when present it locks the start-date input.
        /// </summary>
        private Sprint _latestSprint;
        /// <summary>
        /// Set to true after the first load and never reset. It keeps the start-date input disabled
        /// until data has arrived.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Heading for the panel: "Add Sprint" for a new model, otherwise the loaded sprint's name.
        /// </summary>
        private string Title;
        private HubConnection _hubConnection;
        private bool _saving;
        /// <summary>
        /// Server messages that belong to no single field. The list is cleared at the start of
        /// AddEditAsync and DeleteAsync, replaced rather than appended on failure, and rendered
        /// above the card.
        /// </summary>
        private List<string> _additionalErrors = new List<string>();
        /// <summary>
        /// The tab opened first by the tab panel. It matches the Id of the only tab, "details".
        /// </summary>
        private string _persistentTabId = "details";

        [CascadingParameter]
        private Task<AuthenticationState> AuthState { get; set; }

        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        private SprintService SprintService { get; set; }

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// A model with no Id counts as new, so it is created rather than updated. The
        /// null-conditional also makes IsNew true while no model is loaded.
        /// </summary>
        private bool IsNew => _sprintModel?.Id == null;

        /// <summary>
        /// Raised after a successful save or delete, once the panel has been hidden. The Cancel
        /// button does not raise it.
        /// </summary>
        [Parameter]
        public EventCallback OffcanvasClosed { get; set; }

        #pragma warning disable 1998
        protected override async Task OnInitializedAsync()
        {
        }
        #pragma warning restore 1998

        /// <summary>
        /// Runs only after DataAnnotations validation passes, and the response status decides what
        /// follows. On success the panel hides, OffcanvasClosed is raised and an info message is
        /// shown. On failure server validation is mapped onto the edit context and the panel stays
        /// open.
        /// </summary>
        private async Task OnValidSubmit(EditContext editContext)
        {
            _saving = true;
            if (_sprintModel is not null)
            {
                // IsNew is read before the call, so the choice between Create and Update, and the
                // success message, are based on the model as it was loaded (Create sets its Id).
                bool isNew = IsNew;
                ApiResponse<Sprint> response = isNew
                    ? await SprintService.Create(_sprintModel)
                    : await SprintService.Update(_sprintModel);
                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await _editOffcanvas.HideAsync();
                    await OffcanvasClosed.InvokeAsync();
                    MessengerService.AddInformation(isNew ? "Sprint created successfully." : "Sprint updated successfully.");
                }
                else
                {
                    // ProcessServerValidation attaches field errors to editContext so they appear
                    // next to their inputs. It returns the remaining errors, which replace the
                    // list shown above the card.
                    _additionalErrors = ApiResponseHelper.ProcessServerValidation<Sprint>(editContext, response);
                    MessengerService.AddError("An error has occurred. Please try again.");
                }
            }
            // Reached on both branches, and also when no model is loaded.
            _saving = false;
        }

        /// <summary>
        /// Called by a parent that holds a reference to this component. Errors are cleared and data
        /// is loaded before ShowAsync, so the panel opens showing the requested model rather than
        /// the previous one.
        /// </summary>
        public async Task AddEditAsync(string sprintId = null)
        {
            _additionalErrors.Clear();
            await LoadDataAsync(sprintId);
            await _editOffcanvas.ShowAsync();
        }

        protected async Task LoadDataAsync(string sprintId = null)
        {
            // Fetched on every load, edits included, because the start-date input's Enabled state
            // reads it.
            _latestSprint = await SprintService.GetLatestSprint();
            // If the service returns null for the id, a blank model is used instead, and it is
            // then treated like an add.
            _sprintModel = sprintId != null
                ? await SprintService.GetById(sprintId) ?? new SprintEditModel()
                : new SprintEditModel();
            Title = IsNew ? "Add Sprint" : _sprintModel.Name;
            // Defaults for a new sprint, traced: if the latest sprint is named "YYYY-7" and ends
            // on day D, the new one starts on D, ends 14 days later, and is named with the start's
            // year followed by "-8". The number keeps counting from the latest name even when the
            // year changes.
            if (IsNew)
            {
                if (_latestSprint is not null)
                {
                    // Relies on the latest sprint having an End, because the next line reads
                    // Start.Value.
                    _sprintModel.Start = _latestSprint.End;
                    _sprintModel.End = _sprintModel.Start.Value.AddDays(14);
                    // Takes the text after the last hyphen of the latest name and parses it as an
                    // integer. The latest name must therefore end in a hyphen and a number for
                    // int.Parse to succeed.
                    int lastNumber = int.Parse(_latestSprint.Name.Split("-").LastOrDefault() ?? "1");
                    _sprintModel.Name = _sprintModel.Start.Value.ToString("yyyy") + "-" + (lastNumber + 1).ToString();
                }
                else
                {
                    // With no earlier sprint, the name is the current local year and number 1. The
                    // dates stay as the blank model has them, and the start date becomes editable.
                    _sprintModel.Name = DateTime.Now.ToString("yyyy") + "-1";
                }
            }
            _loaded = true;
            // Needed because this runs from a call made by the parent rather than from this
            // component's own event handler, so Blazor would not re-render on its own.
            StateHasChanged();
        }

        /// <summary>
        /// Offered only when the model has an Id, and the user must confirm first. On success the
        /// panel hides and OffcanvasClosed is raised, with no info message. On failure the server's
        /// extra errors replace the list and the panel stays open.
        /// </summary>
        private async Task DeleteAsync()
        {
            _additionalErrors.Clear();
            if (await MessageBox.ConfirmAsync("Delete Sprint", "Are you sure you want to delete sprint " + _sprintModel.Name + "?"))
            {
                ApiResponse<string> response = await SprintService.Delete(_sprintModel.Id);
                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await _editOffcanvas.HideAsync();
                    await OffcanvasClosed.InvokeAsync();
                }
                else
                {
                    _additionalErrors = response.AdditionalErrors;
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TelerikLayout>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                // Caps each tab's content at the viewport height minus room for the header and
                // buttons, and scrolls vertically inside the tab.
                __builder2.AddMarkupContent(2, "<style>\r\n        .sc-tab {\r\n            height: calc(100vh - 230px);\r\n            overflow-y: auto;\r\n            overflow-x: hidden;\r\n        }\r\n    </style>\r\n    ");
                __builder2.OpenComponent<AuthorizeView>(3);
                // Users who fail this policy get the NotAuthorized branch instead.
                __builder2.AddComponentParameter(4, "Policy", "Permissions.Sprints.Edit");
                __builder2.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => (__builder3) => {
                    __builder3.OpenComponent<HxOffcanvas>(6);
                    __builder3.AddComponentParameter(7, "Size", OffcanvasSize.Large);
                    // A static backdrop stops clicks outside from closing the panel. With no close
                    // button, the panel closes only through Cancel, a successful save or a
                    // successful delete.
                    __builder3.AddComponentParameter(8, "Backdrop", OffcanvasBackdrop.Static);
                    __builder3.AddComponentParameter(9, "ShowCloseButton", false);
                    __builder3.AddAttribute(10, "HeaderTemplate", (RenderFragment)((__builder4) => {
                        __builder4.OpenElement(11, "h5");
                        __builder4.AddAttribute(12, "class", "mb-0");
                        __builder4.AddContent(13, Title);
                        __builder4.CloseElement();
                    }));
                    __builder3.AddAttribute(14, "BodyTemplate", (RenderFragment)((__builder4) => {
                        // Before the first AddEditAsync the body is empty.
                        if (_sprintModel is not null)
                        {
                            __builder4.OpenComponent<EditForm>(15);
                            __builder4.AddComponentParameter(16, "Model", (object)_sprintModel);
                            // EditForm calls OnValidSubmit only when validation of the model
                            // succeeds.
                            __builder4.AddComponentParameter(17, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                            __builder4.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => (__builder5) => {
                                // Validates the model against the data annotations on
                                // SprintEditModel.
                                __builder5.OpenComponent<DataAnnotationsValidator>(19);
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(20, "\r\n                            ");
                                __builder5.OpenComponent<HxTabPanel>(21);
                                __builder5.AddComponentParameter(22, "NavVariant", NavVariant.Underline);
                                // With ActiveTabOnly, only the visible tab's content is rendered.
                                __builder5.AddComponentParameter(23, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
                                __builder5.AddComponentParameter(24, "InitialActiveTabId", _persistentTabId);
                                __builder5.AddAttribute(25, "ChildContent", (RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<HxTab>(26);
                                    __builder6.AddComponentParameter(27, "Title", "Details");
                                    __builder6.AddComponentParameter(28, "Id", "details");
                                    __builder6.AddComponentParameter(29, "ContentCssClass", "sc-tab");
                                    __builder6.AddAttribute(30, "Content", (RenderFragment)((__builder7) => {
                                        __builder7.OpenElement(31, "div");
                                        // Bootstrap shows .invalid-feedback only when it follows a
                                        // sibling with .is-invalid. This empty marker is what
                                        // makes the server error list below visible.
                                        __builder7.AddMarkupContent(32, "<div class=\"is-invalid\"></div>\r\n                                            ");
                                        __builder7.OpenElement(33, "div");
                                        __builder7.AddAttribute(34, "class", "invalid-feedback");
                                        foreach (var err in _additionalErrors)
                                        {
                                            __builder7.OpenElement(35, "div");
                                            __builder7.AddContent(36, err);
                                            __builder7.CloseElement();
                                        }
                                        __builder7.CloseElement();
                                        __builder7.CloseElement();
                                        __builder7.AddMarkupContent(37, "\r\n                                        ");
                                        __builder7.OpenComponent<HxCard>(38);
                                        __builder7.AddComponentParameter(39, "CssClass", "");
                                        __builder7.AddAttribute(40, "BodyTemplate", (RenderFragment)((__builder8) => {
                                            __builder8.OpenElement(41, "div");
                                            __builder8.AddAttribute(42, "class", "row gy-2");
                                            __builder8.OpenElement(43, "div");
                                            __builder8.AddAttribute(44, "class", "col-12");
                                            __builder8.OpenComponent<HxInputText>(45);
                                            __builder8.AddComponentParameter(46, "Label", "Name");
                                            __builder8.AddComponentParameter(47, "LabelCssClass", "small text-muted");
                                            // The name is always read-only. For a new sprint,
                                            // LoadDataAsync fills it in.
                                            __builder8.AddComponentParameter(48, "Enabled", false);
                                            __builder8.AddComponentParameter(49, "Value", _sprintModel.Name);
                                            __builder8.AddComponentParameter(50, "ValueChanged", RuntimeHelpers.CreateInferredEventCallback(this, __value => _sprintModel.Name = __value, _sprintModel.Name));
                                            __builder8.AddComponentParameter(51, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _sprintModel.Name));
                                            __builder8.CloseComponent();
                                            __builder8.CloseElement();
                                            __builder8.AddMarkupContent(52, "\r\n                                                    ");
                                            __builder8.OpenElement(53, "div");
                                            __builder8.AddAttribute(54, "class", "col-6");
                                            __builder8.OpenComponent<HxInputDate<DateTime?>>(55);
                                            __builder8.AddComponentParameter(56, "Label", "Date");
                                            __builder8.AddComponentParameter(57, "LabelCssClass", "small text-muted");
                                            // Start can be chosen only when adding the very first
                                            // sprint. Otherwise it is fixed to the latest sprint's
                                            // end, and _loaded keeps it disabled until data has
                                            // arrived.
                                            __builder8.AddComponentParameter(58, "Enabled", IsNew && _latestSprint == null && _loaded);
                                            __builder8.AddComponentParameter(59, "Value", _sprintModel.Start);
                                            __builder8.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => _sprintModel.Start = __value, _sprintModel.Start)));
                                            __builder8.AddComponentParameter(61, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => _sprintModel.Start));
                                            __builder8.CloseComponent();
                                            __builder8.CloseElement();
                                            __builder8.AddMarkupContent(62, "\r\n                                                    ");
                                            __builder8.OpenElement(63, "div");
                                            __builder8.AddAttribute(64, "class", "col-6");
                                            __builder8.OpenComponent<HxInputDate<DateTime?>>(65);
                                            __builder8.AddComponentParameter(66, "Label", "Date");
                                            __builder8.AddComponentParameter(67, "LabelCssClass", "small text-muted");
                                            // End can be changed only while adding. For an
                                            // existing sprint it is shown read-only.
                                            __builder8.AddComponentParameter(68, "Enabled", IsNew);
                                            __builder8.AddComponentParameter(69, "Value", _sprintModel.End);
                                            __builder8.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => _sprintModel.End = __value, _sprintModel.End)));
                                            __builder8.AddComponentParameter(71, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => _sprintModel.End));
                                            __builder8.CloseComponent();
                                            __builder8.CloseElement();
                                            __builder8.CloseElement();
                                        }));
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(72, "\r\n                                        ");
                                        __builder7.OpenElement(73, "div");
                                        __builder7.AddAttribute(74, "class", "col-md-12");
                                        __builder7.OpenElement(75, "div");
                                        __builder7.AddAttribute(76, "class", "mt-2 me-1");
                                        __builder7.AddAttribute(77, "style", "float: right;");
                                        __builder7.OpenComponent<HxSwitch>(78);
                                        __builder7.AddComponentParameter(79, "Text", "Closed");
                                        __builder7.AddComponentParameter(80, "LabelCssClass", "small text-muted");
                                        __builder7.AddComponentParameter(81, "TextCssClass", "small text-muted");
                                        __builder7.AddComponentParameter(82, "ValidationMessageMode", global::Havit.Blazor.Components.Web.Bootstrap.ValidationMessageMode.Regular);
                                        // Bound two-way to IsClosed and sent with the rest of the
                                        // model on Save. It is editable for new and existing
                                        // sprints alike.
                                        __builder7.AddComponentParameter(83, "Value", _sprintModel.IsClosed);
                                        __builder7.AddComponentParameter(84, "ValueChanged", RuntimeHelpers.CreateInferredEventCallback(this, __value => _sprintModel.IsClosed = __value, _sprintModel.IsClosed));
                                        __builder7.AddComponentParameter(85, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => _sprintModel.IsClosed));
                                        __builder7.CloseComponent();
                                        __builder7.CloseElement();
                                        __builder7.CloseElement();
                                    }));
                                    __builder6.CloseComponent();
                                }));
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(86, "\r\n                            ");
                                __builder5.OpenElement(87, "div");
                                __builder5.AddAttribute(88, "class", "row");
                                __builder5.AddAttribute(89, "style", "margin-top: 8px;");
                                __builder5.OpenElement(90, "div");
                                __builder5.AddAttribute(91, "class", "col-md");
                                // Hidden for a new sprint, since nothing exists yet on the server
                                // to delete.
                                if (!string.IsNullOrWhiteSpace(_sprintModel?.Id))
                                {
                                    __builder5.OpenElement(92, "div");
                                    __builder5.AddAttribute(93, "style", "float: left;");
                                    __builder5.OpenComponent<HxButton>(94);
                                    __builder5.AddComponentParameter(95, "Text", "Delete");
                                    __builder5.AddComponentParameter(96, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (e) => await DeleteAsync()));
                                    __builder5.AddComponentParameter(97, "Color", ThemeColor.Danger);
                                    __builder5.AddComponentParameter(98, "Outline", true);
                                    __builder5.CloseComponent();
                                    __builder5.CloseElement();
                                }
                                __builder5.OpenElement(99, "div");
                                __builder5.AddAttribute(100, "style", "float: right;");
                                __builder5.OpenComponent<HxButton>(101);
                                // Only hides the panel. The model and any unsaved edits remain
                                // until the next AddEditAsync reloads them, and OffcanvasClosed is
                                // not raised.
                                __builder5.AddComponentParameter(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await _editOffcanvas.HideAsync()));
                                __builder5.AddComponentParameter(103, "Color", ThemeColor.Secondary);
                                __builder5.AddAttribute(104, "ChildContent", (RenderFragment)((__builder6) => {
                                    __builder6.AddContent(105, "Cancel");
                                }));
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(106, "\r\n                                        ");
                                // Submits the EditForm, which runs validation and then
                                // OnValidSubmit.
                                __builder5.OpenComponent<HxSubmit>(107);
                                __builder5.AddComponentParameter(108, "Color", ThemeColor.Primary);
                                __builder5.AddAttribute(109, "ChildContent", (RenderFragment)((__builder6) => {
                                    __builder6.AddContent(110, "Save");
                                }));
                                __builder5.CloseComponent();
                                __builder5.CloseElement();
                                __builder5.CloseElement();
                                __builder5.CloseElement();
                            }));
                            __builder4.CloseComponent();
                        }
                    }));
                    // Stores the panel instance each time this branch renders. Until then
                    // _editOffcanvas is null.
                    __builder3.AddComponentReferenceCapture(111, (__value) => {
                        _editOffcanvas = (HxOffcanvas)__value;
                    });
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(112, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => (__builder3) => {
                    __builder3.OpenComponent<RedirectTo>(113);
                    // Sends users who fail the policy to the root.
                    __builder3.AddComponentParameter(114, "Url", "/");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns off prerendering, so the component renders only in the browser.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
#pragma warning restore 1591
