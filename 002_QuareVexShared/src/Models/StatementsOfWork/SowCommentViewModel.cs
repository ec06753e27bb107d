/*
 * Presents a statement-of-work comment with the poster's name for display.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowCommentViewModel
{
    public string Id { get; set; }
    public string Comment { get; set; }
    public string SowId { get; set; }
    public string UserId { get; set; }
    public string UserName { get; set; }
    public string ParentCommentId { get; set; }
    public DateTime? DateCreated { get; set; }
    /// <summary>
    /// Has the same type as its parent, so a comment and its replies can form a tree of any depth.
    /// </summary>
    public List<SowCommentViewModel> Replies { get; set; }
}
