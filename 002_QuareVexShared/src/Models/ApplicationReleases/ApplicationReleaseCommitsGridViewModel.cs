/*
 * One commit row in a release grid; CommitDate is nullable, so a commit may have no date.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseCommitsGridViewModel
{
    public string DeploymentApplicationName { get; set; }
    public DateTime? CommitDate { get; set; }
    public string AuthorName { get; set; }
    public string Comment { get; set; }
    public string Url { get; set; }
}
