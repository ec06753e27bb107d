/*
 * Form model for adding or editing a story comment. Only Comment is required, and ParentCommentId
 * points at another comment.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects
{
    public class ProjectStoryCommentEditModel
    {
        public string? CommentId { get; set; }
        [Required(ErrorMessage = "Please enter a comment")]
        public string? Comment { get; set; }
        public string? StoryId { get; set; }
        public string? ParentCommentId { get; set; }
    }
}
