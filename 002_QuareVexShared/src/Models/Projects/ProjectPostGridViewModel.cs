/*
 * One row of the project post grid, flattening project and client names, with status, creation
 * time, post number and reply count.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Projects;

public class ProjectPostGridViewModel
{
    public string? Id { get; set; }

    public string? Title { get; set; }

    public string? Body { get; set; }

    public string? CreatedById { get; set; }

    public string? CreatedByName { get; set; }

    public string? ParentPostId { get; set; }

    public DateTime? DateCreatedUtc { get; set; }

    public ProjectPostStatus Status { get; set; }

    public string? ProjectId { get; set; }
    public string? ProjectName { get; set; }

    public string? ClientId { get; set; }
    public string? ClientName { get; set; }

    /// <summary>
    /// Nullable, so a missing count stays distinct from zero replies.
    /// </summary>
    public int? ReplyCount { get; set; }

    public long PostNumber { get; set; }

    public bool IsInternal { get; set; }
}
