/*
 * One commit row: an optional date, the author, the comment and the URL.
 */
namespace QuareVex.Shared.Models.Applications;

public class ApplicationCommitsGridViewModel
{
    public DateTime? CommitDate { get; set; }
    public string AuthorName { get; set; }
    public string Comment { get; set; }
    public string Url { get; set; }
}
