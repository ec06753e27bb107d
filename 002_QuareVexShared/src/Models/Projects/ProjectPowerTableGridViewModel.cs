/*
 * Read model for one power table row: a story with its project, epic, sprint, assignee and status
 * ids, each paired with a name, plus estimated and actual hours as nullable decimals.
 */
namespace QuareVex.Shared.Models.Projects
{
    public class ProjectPowerTableGridViewModel
    {
        public string? ProjectId { get; set; }
        public string? EpicId { get; set; }
        public string? EpicName { get; set; }
        public string? SprintId { get; set; }
        public string? SprintName { get; set; }
        public string? AssignedToId { get; set; }
        public string? AssignedToName { get; set; }
        public string? StatusId { get; set; }

        public string? StatusName { get; set; }
        public string? StoryId { get; set; }
        public string? StoryName { get; set; }
        public decimal? EstimatedHours { get; set; }
        public decimal? ActualHours { get; set; }
    }
}
