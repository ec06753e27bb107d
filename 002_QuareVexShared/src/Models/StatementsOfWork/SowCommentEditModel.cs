/*
 * Carries a statement-of-work comment while it is created or edited. Only Comment is validated as
 * required; the user, parent and date fields are plain values.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowCommentEditModel
{
    public string Id { get; set; }
    [Required(ErrorMessage = "Please enter a comment")]
    public string Comment { get; set; }
    public string SowId { get; set; }
    public string UserId { get; set; }
    public string ParentCommentId { get; set; }
    public DateTime? DateCreated { get; set; }
    public bool IsActive { get; set; }
}
