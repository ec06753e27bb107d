/*
 * Bulk edit payload pairing target epic, sprint and status ids with a list of story ids.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects
{
    public class ProjectPowerTableMultiEditModel
    {
        public string? EpicId { get; set; }
        public string? SprintId { get; set; }
        public string? StatusId { get; set; }
        public List<string>? StoryIds { get; set; }
    }
}
