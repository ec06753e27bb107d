/*
 * Filter for a project's story power table: search text, inactive toggle, epic, sprint and status
 * id lists, and ticket and post ids.
 */
namespace QuareVex.Shared.Models.Projects
{
    public class ProjectPowerTableFilterModel
    {
        public string? ProjectId { get; set; }
        public string? SearchText { get; set; }
        public bool ShowInactive { get; set; }
        /// <summary>
        /// Defaults to 12 when not set.
        /// </summary>
        public int GridFontSize { get; set; } = 12;

        public List<string>? EpicIds { get; set; }
        public List<string>? SprintIds { get; set; }
        public List<string>? StatusIds { get; set; }

        public string? TicketId { get; set; }
        public string? ProjectPostId { get; set; }
    }
}
