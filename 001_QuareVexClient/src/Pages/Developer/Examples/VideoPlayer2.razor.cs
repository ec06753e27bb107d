/*
 * Renders a page that plays a looping sample video, pauses it at a chosen second and poses an
 * arithmetic question in a modal. Playback resumes only after the answer 9 is entered.
 * OnInitialized subscribes the video component to every event with full state, and OnEvent checks
 * each TimeUpdate against the checkpoint held in the shared settings object. When the rounded
 * playback time matches and the challenge is unsolved, playback pauses and ShowModal opens the
 * dialog. CheckSolution then either marks the answer wrong or closes the dialog, clears the
 * backdrop through a JS module and restarts playback.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.Video.Support;
using Blazored.Video;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;

namespace QuareVex.Client.Pages.Developer.Examples
{
    /// <summary>
    /// Only authorized users can reach this route, and the nested attribute below sets how the page
    /// is rendered.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/developer/examples/videoplayer2")]
    [VideoPlayer2.WebAssemblyNoPrerenderAttribute]
    public class VideoPlayer2 : ComponentBase
    {
        /// <summary>
        /// Overwritten with the state carried by each event that arrives, whatever its type.
        /// </summary>
        private VideoState videoState;
        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it stays null until the first render
        /// has run.
        /// </summary>
        private BlazoredVideo video;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;
        [Inject]
        private StateContainer StateContainer { get; set; } = default!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = null!;
        
        /// <summary>
        /// Shared by the input fields, the event handler and the modal. A null WatchCheckPoint
        /// never equals a rounded time, so the pause never fires, and a null SolutionEntered counts
        /// as a wrong answer.
        /// </summary>
        public class VideoWatchSettings
        {
            public double? WatchCheckPoint { get; set; }
            public bool Watched { get; set; }
            /// <summary>
            /// Serves two purposes: while it is true, checkpoint checks are skipped, and while it
            /// is false, the modal shows the incorrect-answer line.
            /// </summary>
            public bool IsSolved;
            public double? SolutionEntered { get; set; }
        }

        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Prerender is off, so the component renders only in the browser, where JS interop
            /// calls such as the module import are available.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }

        private VideoWatchSettings _settings;        

        /// <summary>
        /// Passed to the video component as VideoEventOptions, which tells it which events to raise
        /// and what state to include with each.
        /// </summary>
        private Dictionary<VideoEvents, VideoStateOptions> options = new Dictionary<VideoEvents, VideoStateOptions>();
        private Dictionary<VideoEvents, int> eventCounter = new Dictionary<VideoEvents, int>();
        /// <summary>
        /// Assigned by reference capture during rendering; it is used by ShowModal and
        /// CheckSolution.
        /// </summary>
        private HxModal _modal = null!;
        protected override void OnInitialized()
        {
            _settings = new VideoWatchSettings
            {
                WatchCheckPoint = 10,
                Watched = false,
                IsSolved = false
            };

            // A single options instance with All set is shared by every event key, so each event
            // carries the full state.
            var stateOptions = new VideoStateOptions { All = true };
            foreach (VideoEvents e in Enum.GetValues(typeof(VideoEvents)))
            {
                // None is not a real event, so it gets no entry.
                if (e != VideoEvents.None)
                {
                    options[e] = stateOptions;
                    eventCounter[e] = 0;
                }
            }
        }

        private async Task CheckSolution()
        {
            // Lifted comparison: an empty input (null) is not equal to 9, so it takes the
            // wrong-answer branch just as 8 would.
            if(_settings.SolutionEntered != 9)
            {
                // Setting this to false makes the incorrect-answer row appear in the modal body on
                // the re-render.
                _settings.IsSolved = false;
                StateHasChanged();
            }
            else
            {
                // IsSolved becomes true before playback restarts near the checkpoint second.
                // Without it, the first TimeUpdate, still rounding to the checkpoint, would pause
                // the video again at once.
                await _modal.HideAsync();
                _settings.IsSolved = true;
                StateHasChanged();
                // The module is imported on every correct answer, and its removeBackdrop function
                // is called once the modal is hidden.
                var module = await JS.InvokeAsync<IJSObjectReference>("import", "./Pages/Developer/Examples/VideoPlayer2.razor.js");
                await module.InvokeVoidAsync("removeBackdrop");
                await video.StartPlayback();
            }
        }
        private async Task ShowModal()
        {
            // This runs synchronously before the await. Further TimeUpdate events in the same
            // second therefore see IsSolved as true and do not reopen the modal, and the
            // incorrect-answer line stays hidden on first display.
            _settings.IsSolved = true;
            await _modal.ShowAsync();
        }
        private void OnEvent(VideoEventData videoData)
        {
            videoState = videoData.State;

            if (videoData.EventName != VideoEvents.None)
            {
                // The event is identified by comparing the enum's name as text.
                if (videoData.EventName.ToString() == "TimeUpdate")
                {
                    var timeNow = videoData.State.CurrentTime;
                    if (_settings.IsSolved == false)
                    {
                        // Math.Round uses banker's rounding by default, so a checkpoint of 10
                        // matches any time from 9.5 through 10.5. For example, 10.5 rounds to 10
                        // and 10.6 rounds to 11.
                        if (Math.Round(timeNow) == _settings.WatchCheckPoint)
                        {
                            video.PausePlayback();
                            ShowModal();
                        }
                    }
                }
            }
            // Re-renders after every event, whether or not anything was acted on.
            StateHasChanged();
        }

        /// <summary>
        /// The sequence numbers are fixed constants that Blazor uses to diff successive renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<EnvironmentPageTitle>(2);
                page.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(4, "Video Player - ");
                    title.AddContent(5, "Spark");
                }));
                page.CloseComponent();

                page.OpenElement(6, "div");
                page.AddAttribute(7, "class", "row");
                page.OpenElement(8, "div");
                page.AddAttribute(9, "class", "col-md");
                page.OpenComponent<HxBreadcrumb>(10);
                page.AddComponentParameter(11, "Divider", ">");
                page.AddAttribute(12, "ChildContent", (RenderFragment)(crumbs =>
                {
                    crumbs.OpenComponent<HxBreadcrumbItem>(13);
                    crumbs.AddComponentParameter(14, "Href", "/developer");
                    crumbs.AddComponentParameter(15, "Text", "Developer");
                    crumbs.CloseComponent();
                    crumbs.OpenComponent<HxBreadcrumbItem>(16);
                    crumbs.AddComponentParameter(17, "Href", "/developer/examples");
                    crumbs.AddComponentParameter(18, "Text", "Examples");
                    crumbs.CloseComponent();
                    crumbs.OpenComponent<HxBreadcrumbItem>(19);
                    crumbs.AddComponentParameter(20, "Text", "Video Player Example");
                    crumbs.AddComponentParameter(21, "Active", true);
                    crumbs.CloseComponent();
                }));
                page.CloseComponent();
                page.CloseElement();
                page.CloseElement();

                page.OpenElement(22, "div");
                page.AddAttribute(23, "class", "row");
                page.AddMarkupContent(24, "<div class=\"col-md-2\"></div>");
                page.OpenElement(25, "div");
                page.AddAttribute(26, "class", "col-md-8");
                page.OpenComponent<BlazoredVideo>(27);
                // Every event the video component raises is routed to OnEvent.
                page.AddComponentParameter(28, "EventFired", (Action<VideoEventData>)OnEvent);
                page.AddComponentParameter(29, "VideoEventOptions", options);
                page.AddAttribute(30, "class", "w-100");
                // The video loops, but once IsSolved is set by a correct answer it stays true, so
                // later passes are never paused.
                page.AddAttribute(31, "loop", "loop");
                page.AddAttribute(32, "style", "max-width:800px;");
                page.AddAttribute(33, "controls", "controls");
                page.AddAttribute(34, "ChildContent", (RenderFragment)(source =>
                {
                    source.AddMarkupContent(35, "<source src=\"media/sample-30s.mp4\" type=\"video/mp4\">");
                }));
                // Stores the rendered BlazoredVideo instance so the handlers can control playback.
                page.AddComponentReferenceCapture(36, value => video = (BlazoredVideo)value);
                page.CloseComponent();

                page.OpenElement(37, "div");
                page.AddAttribute(38, "class", "row");
                page.OpenElement(39, "div");
                page.AddAttribute(40, "class", "col-md-4");
                page.OpenComponent<HxInputNumber<double?>>(41);
                page.AddComponentParameter(42, "Label", "Enter interval to check for watching:");
                // With zero decimals the checkpoint is entered as whole seconds, which fits the
                // comparison against a rounded time.
                page.AddComponentParameter(43, "Decimals", (int?)0);
                page.AddComponentParameter(44, "Value", _settings.WatchCheckPoint);
                // The new value is picked up by the next TimeUpdate check without any restart.
                page.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => _settings.WatchCheckPoint = value));
                page.AddComponentParameter(46, "ValueExpression", (Expression<Func<double?>>)(() => _settings.WatchCheckPoint));
                page.AddComponentParameter(47, "InputGroupEndTemplate", (RenderFragment)(end =>
                {
                    end.OpenComponent<HxButton>(48);
                    end.AddComponentParameter(49, "Color", (ThemeColor?)ThemeColor.Primary);
                    end.AddComponentParameter(50, "Text", "Play");
                    // The Play button starts playback directly and does not consult the challenge
                    // state.
                    end.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { video.StartPlayback(); }));
                    end.CloseComponent();
                }));
                page.CloseComponent();
                page.CloseElement();
                page.AddMarkupContent(52, "<div class=\"col-md-8\"></div>");
                page.CloseElement();
                page.CloseElement();
                page.AddMarkupContent(53, "<div class=\"col-md-2\"></div>");
                page.CloseElement();

                page.AddMarkupContent(54, "<div class=\"row\"><div class=\"col-md-2\"></div>\r\n            <div class=\"col-md-8\"><a href=\"https://github.com/Blazored/Video\" target=\"_blank\">Github Source</a></div>\r\n            <div class=\"col-md-2\"></div></div>");

                page.OpenComponent<HxModal>(55);
                page.AddComponentParameter(56, "Centered", (bool?)true);
                // A static backdrop with Escape disabled means clicking outside or pressing Escape
                // cannot close the dialog. It closes only through CheckSolution after a correct
                // answer.
                page.AddComponentParameter(57, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
                page.AddComponentParameter(58, "CloseOnEscape", (bool?)false);
                page.AddAttribute(59, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.AddContent(60, "Challenge");
                }));
                page.AddAttribute(61, "BodyTemplate", (RenderFragment)(body =>
                {
                    body.AddMarkupContent(62, "<p>Please solve the following question to continue watching the video.</p>");
                    body.OpenElement(63, "div");
                    body.AddAttribute(64, "class", "row");
                    body.AddMarkupContent(65, "<div class=\"col-md-4\" style=\"text-align: right; padding-top: 6px;\"><span>What is 2 + 7?</span></div>");
                    body.OpenElement(66, "div");
                    body.AddAttribute(67, "class", "col-md-4");
                    body.OpenComponent<HxInputNumber<double?>>(68);
                    body.AddComponentParameter(69, "Decimals", (int?)0);
                    body.AddComponentParameter(70, "Value", _settings.SolutionEntered);
                    body.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => _settings.SolutionEntered = value));
                    body.AddComponentParameter(72, "ValueExpression", (Expression<Func<double?>>)(() => _settings.SolutionEntered));
                    body.CloseComponent();
                    body.CloseElement();
                    body.AddMarkupContent(73, "<div class=\"col-md-4\"></div>");
                    body.CloseElement();
                    // Shown only after CheckSolution has set IsSolved to false, that is, after a
                    // wrong or empty answer.
                    if (!_settings.IsSolved)
                    {
                        body.AddMarkupContent(74, "<div class=\"row\"><div class=\"col-md-4\"></div>\r\n                    <div class=\"col-md-8\"><spann style=\"color: red\">Incorrect Answer</spann></div></div>");
                    }
                }));
                page.AddAttribute(75, "FooterTemplate", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<HxButton>(76);
                    footer.AddComponentParameter(77, "Color", (ThemeColor?)ThemeColor.Success);
                    // Continue runs the answer check, and CheckSolution re-renders to show the
                    // result.
                    footer.AddComponentParameter(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckSolution));
                    footer.AddComponentParameter(79, "Text", "Continue");
                    footer.CloseComponent();
                }));
                // Assigns the modal instance that ShowModal and CheckSolution call to show and
                // hide the dialog.
                page.AddComponentReferenceCapture(80, value => _modal = (HxModal)value);
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
