/*
 * Declares the EditSprintReview page's injected services, Telerik grid references and
 * detail-section state, plus a static template that shows a story's status as a colored badge. The
 * option list pairs each section key with a display label.
 */
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Models.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Client.Pages.Projects
{
    public partial class EditSprintReview
    {
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private ILocalStorageService LocalStorage { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private SprintReviewService SprintReviewService { get; set; }
        [Inject] private SprintService SprintService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Each grid field starts as a new instance, so it is never null before anything else
        /// assigns it.
        /// </summary>
        TelerikGrid<ProjectStoryEditModel> _storiesGrid = new TelerikGrid<ProjectStoryEditModel>();
        TelerikGrid<ProjectStoryEditModel> _storiesNextSprintGrid = new TelerikGrid<ProjectStoryEditModel>();
        TelerikGrid<Ticket> _ticketsGrid = new TelerikGrid<Ticket>();
        TelerikGrid<EmployeeTask> _tasksGrid = new TelerikGrid<EmployeeTask>();
        TelerikGrid<SprintReviewFeedbackItem> _feedbackGrid = new TelerikGrid<SprintReviewFeedbackItem>();

        List<DetailsToShow> _detailsToShowItems = new List<DetailsToShow>
        {
            new DetailsToShow{ NameValue = "stories", DisplayValue = "Stories"},
            new DetailsToShow{ NameValue = "tickets", DisplayValue = "Tickets"},
            new DetailsToShow{ NameValue = "tasks", DisplayValue = "Tasks"},
            new DetailsToShow{ NameValue = "feedback", DisplayValue = "Feedback"}
        };

        /// <summary>
        /// These keys match the NameValue entries above. Because the list starts with all four,
        /// every detail section begins selected.
        /// </summary>
        List<string> _detailsToShow = new List<string> { "stories", "tickets", "tasks", "feedback" };

        /// <summary>
        /// This is a static expression-bodied property, so each read builds a new template. The
        /// context is typed as object, so the template can be used wherever a plain object is
        /// passed.
        /// </summary>
        static RenderFragment<object> _storyStatusTemplate => context => builder =>
        {
            // If the context is not a ProjectStoryEditModel, story is null. The switch then gets a
            // null StatusId, falls to the default arm, and the template renders an empty status
            // name.
            var story = context as ProjectStoryEditModel;
            // Only these five exact status id strings get a badge color. Any other id gives null
            // and falls back to plain text below.
            ThemeColor? color = story?.StatusId switch
            {
                "71bebeca-09d4-4743-aa7c-ed87447049d0" => ThemeColor.Success,
                "82aa2c4f-c759-4716-9c67-937c77626095" => ThemeColor.Danger,
                "be850e74-3993-4922-b0cc-818481aa80f8" => ThemeColor.Primary,
                "29a4be04-c982-4017-a2c5-88c7bb6bd039" => ThemeColor.Secondary,
                "47502339-cbfb-48e3-8aa5-7fb7a6957799" => ThemeColor.Warning,
                _ => null
            };

            // If no color was found, the template writes the bare status name and opens no badge
            // component.
            if (color == null)
            {
                builder.AddContent(0, story?.StatusName);
                return;
            }

            // Sequence numbers 1 through 6 are fixed literals, kept apart from the 0 used in the
            // fallback branch. The status name goes in as the badge's ChildContent fragment.
            builder.OpenComponent<HxBadge>(1);
            builder.AddComponentParameter(2, "Type", (BadgeType?)BadgeType.RoundedPill);
            builder.AddComponentParameter(3, "CssClass", "w-100");
            builder.AddComponentParameter(4, "Color", color);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(6, story?.StatusName)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Each item is one selectable detail section: NameValue is the key kept in the selected
        /// list, and DisplayValue is the label shown.
        /// </summary>
        class DetailsToShow
        {
            public string NameValue { get; set; }
            public string DisplayValue { get; set; }
        }
    }
}
