/*
 * Display model for a project comment, holding author and time, derived initials, and a nested
 * Replies list of the same type so that comments form a tree.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects;

public class ProjectCommentViewModel
{
    public string? Id { get; set; }

    public string? ProjectId { get; set; }

    [Required(ErrorMessage = "Please enter a comment")]
    public string? Comment { get; set; }

    public string? CreatedByUserId { get; set; }

    public string? CreatedBy { get; set; }

    public DateTime? CreatedOn { get; set; }

    /// <summary>
    /// Splits the name on spaces, drops empty pieces and joins each first letter, so "alpha beta"
    /// gives "ab". A null name gives null and a blank one gives an empty string.
    /// </summary>
    public string? CreatedByInitials => CreatedBy?.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => x[0]).Aggregate("", (x, y) => $"{x}{y}");

    public string? ParentCommentId { get; set; }

    public List<ProjectCommentViewModel>? Replies { get; set; }
}
