/*
 * Model for one project story. It mixes editable fields validated by data annotations, names
 * joined from related records, UI state such as selection and ordering, and child lists of to-dos,
 * logs, commits and tags. BorderColor and SprintNameColor compute CSS color strings from
 * PriorityId and SprintEndDate each time they are read.
 */
namespace QuareVex.Shared.Models.Projects
{
    using System.ComponentModel.DataAnnotations;
    using QuareVex.Shared.Enums;
    using QuareVex.Shared.Models.Tags;

    public class ProjectStoryEditModel
    {
        public string? EpicStoryId { get; set; }

        [Required(ErrorMessage = "Epic is required")]
        public string? EpicId { get; set; }

        [Required(ErrorMessage = "Name is required")]
        public string? Name { get; set; }

        public string? Description { get; set; }

        public bool? IsActive { get; set; }

        public string? ClientId { get; set; }

        [Required(ErrorMessage = "Project is required")]
        public string? ProjectId { get; set; }

        public string? PriorityId { get; set; }

        public string? StatusId { get; set; }

        public string? TicketId { get; set; }

        public string? ProjectPostId { get; set; }

        public long? TicketNumber { get; set; }

        public decimal? EstimatedHours { get; set; }

        public decimal? ActualHours { get; set; }

        public bool IsBillable { get; set; }

        public string? SprintId { get; set; }

        public string? CompletedSprintId { get; set; }

        public DateTime? DateCompletedUtc { get; set; }

        /// <summary>
        /// Maps four fixed PriorityId values to their own semi-transparent rgba colors. Any other
        /// id, including null, falls back to the grey entry, so the result is never null.
        /// </summary>
        public string BorderColor
        {
            get => PriorityId switch
            {
                "7d184365-e7bf-4bef-beff-0cdab31cf75a" => "rgba(179, 217, 169, .8)",
                "fdbda005-e4e1-4ff1-b4aa-1d68d290d2bd" => "rgba(216, 217, 154, .8)",
                "f6eacf4a-5d27-4aba-9d64-473869c0c469" => "rgba(217, 161, 82, .8)",
                "403c824e-a2b3-4df6-9568-84dc85a593f4" => "rgba(217, 65, 46, .8)",
                _ => "rgba(158, 155, 155, .8)",
            };
        }

        /// <summary>
        /// A null SprintEndDate makes the lifted comparison false and gives an empty string.
        /// Otherwise the date is converted to local time, with an Unspecified Kind treated as UTC.
        /// If that time is before now, the same color as the last priority entry is returned. For
        /// example, an end date of yesterday yields that color, and one of tomorrow yields an empty
        /// string.
        /// </summary>
        public string SprintNameColor => SprintEndDate?.ToLocalTime() < DateTime.Now
            ? "rgba(217, 65, 46, .8)"
            : "";

        public string? AssignedToId { get; set; }

        public int? GeneralPriority { get; set; }

        public bool IsStarred { get; set; }

        public DateTime? DueDate { get; set; }

        public DateTime? DateCreatedUtc { get; set; }

        public string? CreatedByName { get; set; }

        public DateTime? SprintEndDate { get; set; }

        public bool HasDescription { get; set; }

        public bool HasFiles { get; set; }

        public bool HasComments { get; set; }

        public bool HasToDos { get; set; }

        public List<ProjectStoryToDoEditModel> ToDos { get; set; } = new List<ProjectStoryToDoEditModel>();

        public string? AssignedToName { get; set; }

        public string? SprintName { get; set; }

        public string? ClientName { get; set; }

        public string? ProjectName { get; set; }

        public bool IsSelected { get; set; }

        public int SprintReviewOrder { get; set; }

        public bool ShowHeader { get; set; }

        public int? Order { get; set; }

        public long StoryNumber { get; set; }

        public string? StatusName { get; set; }

        public string? EpicName { get; set; }

        public List<ProjectStoryLogViewModel>? ProjectStoryLogs { get; set; }

        public List<ProjectStoryLogViewModel>? DevOpsCommits { get; set; }

        public CommitDeploymentLocation? CommitDeploymentLocation { get; set; }

        public List<StoryTagViewModel> Tags { get; set; } = new List<StoryTagViewModel>();
    }
}
