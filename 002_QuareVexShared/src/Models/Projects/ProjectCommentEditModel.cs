/*
 * Form model for creating or editing a project comment, where only Comment is validated.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects;

public class ProjectCommentEditModel
{
    public string? CommentId { get; set; }
    [Required(ErrorMessage = "Please enter a comment")]
    public string? Comment { get; set; }
    public string? ProjectId { get; set; }
    public string? ParentCommentId { get; set; }
}
