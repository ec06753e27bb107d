/*
 * Display model for an epic within a project, carrying its stories as edit models, its tags and a
 * display order.
 */
using QuareVex.Shared.Models.Tags;

namespace QuareVex.Shared.Models.Projects
{
    public class ProjectEpicViewModel
    {
        public string? EpicId { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public bool? IsActive { get; set; }
        public string? ProjectId { get; set; }
        public string? StatusId { get; set; }
        public string? QuickAddStoryName { get; set; }

        public List<ProjectStoryEditModel>? Stories { get; set; }

        /// <summary>
        /// Starts as an empty list so tags can be added without a null check, while Stories has no
        /// such default.
        /// </summary>
        public List<EpicTagViewModel> Tags { get; set; } = new List<EpicTagViewModel>();

        public int DisplayOrder { get; set; }
    }
}
