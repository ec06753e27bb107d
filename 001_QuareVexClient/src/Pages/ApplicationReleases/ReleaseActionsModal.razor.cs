/*
 * Renders a modal dialog where a user picks actions for one application release and sends the
 * chosen flags to the release API. Those actions are notifying the client, queueing QA or Beta,
 * publishing now or at a scheduled time, or cancelling a scheduled publish. A parent calls
 * ShowAsync with a release id after the modal has rendered. ShowAsync resets the form, opens the
 * dialog, then loads the merge status, the release and its action details before re-rendering.
 * Checkbox handlers clear conflicting flags on the shared ReleaseActionsModel. The footer Save
 * button submits the form through OnValidSubmit, while Cancel Publish posts directly.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ApplicationReleases;

namespace QuareVex.Client.Pages.ApplicationReleases;

/// <summary>
/// Requires an authenticated user, renders inside MainLayout, and runs as interactive WebAssembly
/// without prerendering through the nested attribute declared at the end of the class.
/// </summary>
[Authorize]
[Layout(typeof(MainLayout))]
[ReleaseActionsModal.WebAssemblyWithoutPrerendering]
public class ReleaseActionsModal : ComponentBase
{
    /// <summary>
    /// Shared by the disabled-checkbox tooltips in the Testing tab and the message that replaces
    /// the Publish tab's controls during a merge.
    /// </summary>
    private const string MergeInProgressText = "A merge from develop to this release is currently in progress";

    /// <summary>
    /// Drives the spinner on the Save and Cancel Publish buttons while a request is in flight.
    /// </summary>
    private bool _saving = false;
    /// <summary>
    /// Set by the component reference capture in BuildRenderTree, so it stays null until the first
    /// render; ShowAsync and the submit paths rely on it.
    /// </summary>
    private HxModal _releaseActionsModal;

    /// <summary>
    /// Read by the permission checks that decide which tabs appear; it is filled from the cascading
    /// AuthState when the component initializes.
    /// </summary>
    private AuthenticationState Auth;

    /// <summary>
    /// Null until the merge check in ShowAsync returns. Both tabs test for "== false", so null is
    /// treated the same as a merge in progress.
    /// </summary>
    private bool? _isMergingFromDevelopToRelease;

    [Inject] 
    protected ApplicationReleaseService ApplicationReleaseService { get; set; }

    [Inject] 
    protected DevOpsService DevOpsService { get; set; }

    [Parameter] 
    public EventCallback ModalClosed { get; set; }

    /// <summary>
    /// Bound to the EditForm; ShowAsync replaces it with a fresh instance for each release so
    /// earlier selections do not carry over.
    /// </summary>
    private ReleaseActionsModel ReleaseActionsModel { get; set; } = new ReleaseActionsModel();
    
    private QuareVex.Shared.Models.ApplicationReleases.ApplicationReleaseEditModel _release = null;
    private ReleaseActionDetailsModel _releaseActionDetails = null;
    /// <summary>
    /// Messages from failed server validation, rendered above the tabs inside the form.
    /// </summary>
    private List<string> _additionalErrors = new List<string>();


    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; } = null!;
    
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    /// <summary>
    /// Resolves the cascading authentication task once, so the render code can read claims
    /// synchronously.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Auth = await AuthState;
    }

    /// <summary>
    /// Runs only after data-annotation validation passes. On success the modal is hidden; on
    /// failure the helper's returned messages become the error list.
    /// </summary>
    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;

        // Clears the previous attempt's messages before the new request, so only the latest errors
        // are shown.
        _additionalErrors.Clear();
        
        var response = await ApplicationReleaseService.ReleaseActions(ReleaseActionsModel);

        if (response.HttpResponseMessage.IsSuccessStatusCode)
        {
            await _releaseActionsModal.HideAsync();
        }
        else
        {
            _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
        }

        _saving = false;
    }

    /// <summary>
    /// Entry point used by the parent component to open the dialog for a given release id.
    /// </summary>
    public async Task ShowAsync(string releaseId)
    {
        // The modal reference only exists after the first render; calls made before then do
        // nothing.
        if (_releaseActionsModal == null)
        {
            return;
        }
        
        // Resets loaded data first so header, body and footer render empty instead of showing the
        // previous release while the new one loads.
        _release = null;
        _isMergingFromDevelopToRelease = null;
        _additionalErrors.Clear();
        
        ReleaseActionsModel = new ReleaseActionsModel()
        {
            ReleaseId = releaseId
        };
        
        // The modal opens before any data is fetched, so the user sees an empty dialog until the
        // loads below finish.
        await _releaseActionsModal.ShowAsync();
        
        // The merge status is stored before _release is set, so the body, which waits for
        // _release, never renders with an unknown merge state from this call.
        bool isMerging = await DevOpsService.IsMergingDevelopIntoRelease(releaseId);
        
        _isMergingFromDevelopToRelease = isMerging;
        
        _release = await ApplicationReleaseService.GetById(releaseId);

        // The scheduled publish time shown in the Publish tab comes from here; if this is null the
        // "Publish on" option is not rendered.
        _releaseActionDetails = await ApplicationReleaseService.GetReleaseActionDetailsAsync(releaseId);
        
        // Needed because this method is called from outside the component's own event handlers, so
        // Blazor does not re-render on its own.
        StateHasChanged();
    }

    /// <summary>
    /// Bound to the notify and retract-notify checkboxes. Any change to them clears both publish
    /// options, so a notify action is never combined with a publish.
    /// </summary>
    void NotifyOnChange()
    {
        ReleaseActionsModel.PublishNow = false;
        ReleaseActionsModel.PublishTonight = false;
    }
    
    void QueueOnChange()
    {
        ReleaseActionsModel.PublishNow = false;
        ReleaseActionsModel.PublishTonight = false;
    }

    /// <summary>
    /// Publish Now excludes every other action. For example, with Notify and Queue QA ticked,
    /// clicking Publish Now clears both along with Publish Tonight.
    /// </summary>
    void PublishNowOnChange()
    {
        ReleaseActionsModel.Notify = false;
        ReleaseActionsModel.PublishToBeta = false;
        ReleaseActionsModel.PublishToQA = false;
        ReleaseActionsModel.PublishTonight = false;
    }
    
    /// <summary>
    /// Mirror of PublishNowOnChange for the scheduled option, which also clears Publish Now.
    /// </summary>
    void PublishTonightOnChange()
    {
        ReleaseActionsModel.Notify = false;
        ReleaseActionsModel.PublishToBeta = false;
        ReleaseActionsModel.PublishToQA = false;
        ReleaseActionsModel.PublishNow = false;
    }

    /// <summary>
    /// Sends a request carrying only the cancel flag. All action flags are cleared first so the
    /// server sees no other action alongside the cancellation.
    /// </summary>
    private async Task CancelPublish()
    {
        ReleaseActionsModel.Notify = false;
        ReleaseActionsModel.PublishToBeta = false;
        ReleaseActionsModel.PublishToQA = false;
        ReleaseActionsModel.PublishNow = false;
        ReleaseActionsModel.PublishTonight = false;
        
        ReleaseActionsModel.CancelRelease = true;
        
        _saving = true;
        
        // This goes straight to the API without form validation. A failed response leaves the
        // modal open and collects no error messages.
        var response = await ApplicationReleaseService.ReleaseActions(ReleaseActionsModel);

        if (response.HttpResponseMessage.IsSuccessStatusCode)
        {
            await _releaseActionsModal.HideAsync();
        }
        
        // The cancel flag is reset whatever the outcome, so a later Save does not also cancel. The
        // cleared action flags stay cleared.
        ReleaseActionsModel.CancelRelease = false;
        _saving = false;
    }

    /// <summary>
    /// Builds the page title and the modal. The header, body and footer templates each check
    /// _release, so the dialog shell can open before data arrives.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<EnvironmentPageTitle>(2);
            layout.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(4, "Manage Tenants - ");
                title.AddContent(5, "Spark");
            }));
            layout.CloseComponent();

            layout.OpenComponent<HxModal>(7);
            layout.AddAttribute(8, "Size", (ModalSize?)ModalSize.Regular);
            layout.AddAttribute(9, "Centered", (bool?)true);
            layout.AddAttribute(10, "Fullscreen", (ModalFullscreen?)ModalFullscreen.MediumDown);
            // Forwards the modal's close event to the parent's ModalClosed callback.
            layout.AddAttribute(11, "OnClosed", EventCallback.Factory.Create(this, ModalClosed));
            layout.AddAttribute(12, "HeaderTemplate", (RenderFragment)(header =>
            {
                if (_release != null)
                {
                    header.OpenElement(13, "h5");
                    header.AddAttribute(14, "class", "mb-0");
                    header.AddContent(15, _release.Name);
                    header.CloseElement();
                }
            }));
            layout.AddAttribute(16, "BodyTemplate", (RenderFragment)BuildModalBody);
            // The Save button lives in the footer, outside the EditForm. The FormId below ties it
            // to the form's Id "ReleaseActionsForm" so it still submits that form.
            layout.AddAttribute(139, "FooterTemplate", (RenderFragment)(footer =>
            {
                if (_release != null)
                {
                    footer.OpenComponent<HxSubmit>(140);
                    footer.AddAttribute(141, "Text", "Save");
                    footer.AddAttribute(142, "CssClass", "ms-auto");
                    footer.AddAttribute(143, "Spinner", (bool?)_saving);
                    footer.AddAttribute(144, "FormId", "ReleaseActionsForm");
                    footer.AddAttribute(145, "Color", (ThemeColor?)ThemeColor.Primary);
                    footer.CloseComponent();
                }
            }));
            // Captures the rendered HxModal instance so ShowAsync and the submit handlers can show
            // and hide it.
            layout.AddComponentReferenceCapture(146, value => _releaseActionsModal = (HxModal)value);
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the deployment list and the action form. Nothing is rendered until ShowAsync has
    /// loaded the release.
    /// </summary>
    private void BuildModalBody(RenderTreeBuilder body)
    {
        if (_release == null)
        {
            return;
        }

        body.OpenComponent<HxCard>(17);
        body.AddAttribute(18, "HeaderTemplate", (RenderFragment)(cardHeader =>
        {
            cardHeader.AddMarkupContent(19, "<h6 class=\"mb-0\">Deployment(s)</h6>");
        }));
        body.AddAttribute(20, "BodyTemplate", (RenderFragment)(cardBody =>
        {
            // Lists each deployment's application name; an empty Deployments collection leaves the
            // card body empty.
            foreach (var deployment in _release.Deployments)
            {
                cardBody.OpenElement(21, "div");
                cardBody.AddContent(22, deployment.ApplicationName);
                cardBody.CloseElement();
            }
        }));
        body.CloseComponent();

        body.OpenComponent<EditForm>(23);
        body.AddAttribute(24, "Id", "ReleaseActionsForm");
        body.AddAttribute(25, "Model", (object)ReleaseActionsModel);
        body.AddAttribute(26, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        body.AddAttribute(27, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(28);
            form.CloseComponent();

            if (_additionalErrors.Any())
            {
                form.OpenElement(29, "div");
                // Bootstrap displays .invalid-feedback only when it follows an .is-invalid
                // sibling, so this empty element makes the server messages visible.
                form.AddMarkupContent(30, "<div class=\"is-invalid\"></div>");
                form.OpenElement(31, "div");
                form.AddAttribute(32, "class", "invalid-feedback");
                foreach (var error in _additionalErrors)
                {
                    form.OpenElement(33, "div");
                    form.AddContent(34, error);
                    form.CloseElement();
                }
                form.CloseElement();
                form.CloseElement();
            }

            form.OpenComponent<HxTabPanel>(35);
            form.AddAttribute(36, "NavVariant", NavVariant.Underline);
            form.AddAttribute(37, "Variant", TabPanelVariant.Standard);
            form.AddAttribute(38, "RenderMode", TabPanelRenderMode.AllTabs);
            form.AddAttribute(39, "CssClass", "justify-content-center");
            // Matches the Testing tab's id. That tab is rendered only for users who can edit
            // releases.
            form.AddAttribute(40, "InitialActiveTabId", "test");
            form.AddAttribute(41, "ChildContent", (RenderFragment)(tabs =>
            {
                // Tabs are filtered by Permission claims: Testing needs the edit permission and
                // Publish needs the approve permission. A user with neither sees no tabs.
                if (Auth.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.Releases.EditReleases" }))
                {
                    tabs.OpenComponent<HxTab>(42);
                    tabs.AddAttribute(43, "Title", "Testing");
                    tabs.AddAttribute(44, "Id", "test");
                    tabs.AddAttribute(45, "Content", (RenderFragment)BuildTestingTab);
                    tabs.CloseComponent();
                }

                if (Auth.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.Releases.ApproveReleases" }))
                {
                    tabs.OpenComponent<HxTab>(99);
                    tabs.AddAttribute(100, "Title", "Publish");
                    tabs.AddAttribute(101, "Id", "publish");
                    tabs.AddAttribute(102, "Content", (RenderFragment)BuildPublishTab);
                    tabs.CloseComponent();
                }
            }));
            form.CloseComponent();
        }));
        body.CloseComponent();
    }

    private void BuildTestingTab(RenderTreeBuilder tab)
    {
        // A release already visible to the client offers re-notify and retract. Otherwise only the
        // first notify is offered.
        if (_release.IsVisibleToClient)
        {
            AddCheckbox(tab, 46, "Re-Notify Client for Approval", ReleaseActionsModel.Notify,
                value => ReleaseActionsModel.Notify = value, () => ReleaseActionsModel.Notify, NotifyOnChange);
            AddCheckbox(tab, 53, "Retract Notify", ReleaseActionsModel.RetractNotify,
                value => ReleaseActionsModel.RetractNotify = value, () => ReleaseActionsModel.RetractNotify, NotifyOnChange);
        }
        else
        {
            AddCheckbox(tab, 59, "Notify Client for Approval", ReleaseActionsModel.Notify,
                value => ReleaseActionsModel.Notify = value, () => ReleaseActionsModel.Notify, NotifyOnChange);
        }

        // Queue options are active only when the merge check has returned false.
        if (_isMergingFromDevelopToRelease == false)
        {
            AddCheckbox(tab, 65, "Queue QA", ReleaseActionsModel.PublishToQA,
                value => ReleaseActionsModel.PublishToQA = value, () => ReleaseActionsModel.PublishToQA, QueueOnChange);
            AddCheckbox(tab, 72, "Queue Beta", ReleaseActionsModel.PublishToBeta,
                value => ReleaseActionsModel.PublishToBeta = value, () => ReleaseActionsModel.PublishToBeta, QueueOnChange);
            // Returns early so the disabled tooltip variants below are rendered only while merging
            // or while the merge status is unknown.
            return;
        }

        tab.OpenElement(78, "div");
        tab.OpenComponent<HxTooltip>(79);
        tab.AddAttribute(80, "Text", MergeInProgressText);
        tab.AddAttribute(81, "ChildContent", (RenderFragment)(tooltip =>
        {
            // Disabled and given no input handler, so it shows the current flag value but cannot
            // change it or clear other flags.
            AddCheckbox(tooltip, 82, "Queue QA", ReleaseActionsModel.PublishToQA,
                value => ReleaseActionsModel.PublishToQA = value, () => ReleaseActionsModel.PublishToQA, null, enabled: false);
        }));
        tab.CloseComponent();
        tab.CloseElement();

        tab.OpenElement(89, "div");
        tab.OpenComponent<HxTooltip>(90);
        tab.AddAttribute(91, "Text", MergeInProgressText);
        tab.AddAttribute(92, "ChildContent", (RenderFragment)(tooltip =>
        {
            AddCheckbox(tooltip, 93, "Queue Beta", ReleaseActionsModel.PublishToBeta,
                value => ReleaseActionsModel.PublishToBeta = value, () => ReleaseActionsModel.PublishToBeta, null, enabled: false);
        }));
        tab.CloseComponent();
        tab.CloseElement();
    }

    /// <summary>
    /// Offers publish-now, publish-at-scheduled-time and cancel controls. A merge in progress, or
    /// an unknown merge status, replaces them with a message.
    /// </summary>
    private void BuildPublishTab(RenderTreeBuilder tab)
    {
        if (_isMergingFromDevelopToRelease == false)
        {
            tab.OpenComponent<HxButtonGroup>(103);
            tab.AddAttribute(104, "CssClass", "w-100");
            tab.AddAttribute(105, "ChildContent", (RenderFragment)(group =>
            {
                // Rendered as an input with the btn-check class plus a label whose for attribute
                // matches the input id, so the label acts as a toggle button.
                group.OpenComponent<InputCheckbox>(106);
                group.AddAttribute(107, "id", "checkbox1");
                group.AddAttribute(108, "class", "btn-check");
                group.AddAttribute(109, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, PublishNowOnChange));
                group.AddAttribute(110, "Value", ReleaseActionsModel.PublishNow);
                group.AddAttribute(111, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ReleaseActionsModel.PublishNow = value));
                group.AddAttribute(112, "ValueExpression", (Expression<Func<bool>>)(() => ReleaseActionsModel.PublishNow));
                group.CloseComponent();
                group.AddMarkupContent(114, "<label style=\"color: white;\" class=\"btn btn-outline-primary\" for=\"checkbox1\">Publish Now</label>");

                // The scheduled option needs the action details for its time, so it is omitted if
                // those failed to load.
                if (_releaseActionDetails != null)
                {
                    group.OpenComponent<InputCheckbox>(115);
                    group.AddAttribute(116, "id", "checkbox2");
                    group.AddAttribute(117, "class", "btn-check");
                    group.AddAttribute(118, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, PublishTonightOnChange));
                    group.AddAttribute(119, "Value", ReleaseActionsModel.PublishTonight);
                    group.AddAttribute(120, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ReleaseActionsModel.PublishTonight = value));
                    group.AddAttribute(121, "ValueExpression", (Expression<Func<bool>>)(() => ReleaseActionsModel.PublishTonight));
                    group.CloseComponent();

                    // The stored UTC time is shown in the browser's local zone as a short
                    // month/day/year date and a 12-hour time with AM/PM.
                    var publishLocal = _releaseActionDetails.PublishDateTimeUtc.ToLocalTime();
                    group.OpenElement(123, "label");
                    group.AddAttribute(124, "style", "color: white;");
                    group.AddAttribute(125, "class", "btn btn-outline-primary");
                    group.AddAttribute(126, "for", "checkbox2");
                    group.AddContent(127, "Publish on ");
                    group.AddContent(128, publishLocal.ToString("M/d/yy"));
                    group.AddContent(129, " at ");
                    group.AddContent(130, publishLocal.ToString("h:mm tt"));
                    group.CloseElement();
                }
            }));
            tab.CloseComponent();

            // Cancel Publish appears only when the release has a background job id, meaning a
            // publish is scheduled.
            if (_release.BackgroundJobId != null)
            {
                tab.OpenComponent<HxButton>(131);
                tab.AddAttribute(132, "Spinner", (bool?)_saving);
                tab.AddAttribute(133, "Color", (ThemeColor?)ThemeColor.Danger);
                tab.AddAttribute(134, "CssClass", "mt-2");
                tab.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelPublish));
                tab.AddAttribute(136, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(137, "Cancel Publish");
                }));
                tab.CloseComponent();
            }
        }
        else
        {
            // Shown instead of all publish controls whenever the merge status is not false.
            tab.AddMarkupContent(138, "<div>\r\n    " + MergeInProgressText + "\r\n</div>");
        }
    }

    /// <summary>
    /// Adds an HxCheckbox bound to one model flag. Each call claims render sequence numbers from
    /// sequence to sequence+6, so callers space their start values.
    /// </summary>
    private void AddCheckbox(RenderTreeBuilder builder, int sequence, string text, bool value, Action<bool> setValue,
        Expression<Func<bool>> valueExpression, Action onInput, bool enabled = true)
    {
        builder.OpenComponent<HxCheckbox>(sequence);
        // Enabled is set only to disable the checkbox; otherwise the component's default applies.
        if (!enabled)
        {
            builder.AddAttribute(sequence + 1, "Enabled", (bool?)false);
        }
        builder.AddAttribute(sequence + 2, "Text", text);
        // The input callback runs the exclusion handler that clears conflicting flags;
        // ValueChanged below stores the new value.
        if (onInput != null)
        {
            builder.AddAttribute(sequence + 3, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, onInput));
        }
        builder.AddAttribute(sequence + 4, "Value", value);
        builder.AddAttribute(sequence + 5, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
        builder.AddAttribute(sequence + 6, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Used as the class's render-mode attribute. Passing false to InteractiveWebAssemblyRenderMode
    /// turns off prerendering, so the component renders only in the browser.
    /// </summary>
    private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
