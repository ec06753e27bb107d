/*
 * Edit model for one story row in the power table. StoryName and EpicId are required, while
 * status, sprint, assignee and hours may stay null.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects
{
    public class ProjectPowerTableGridEditModel
    {
        public string? StoryId { get; set; }
        public string? StatusId { get; set; }
        public string? SprintId { get; set; }
        [Required(ErrorMessage = "Story name is required.")]
        public string? StoryName { get; set; }
        [Required(ErrorMessage = "Required")]
        public string? EpicId { get; set; }
        public string? AssignedToId { get; set; }
        public decimal? EstimatedHours { get; set; }
        public decimal? ActualHours { get; set; }
    }
}
