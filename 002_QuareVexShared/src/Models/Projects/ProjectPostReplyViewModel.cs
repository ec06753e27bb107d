/*
 * Display model for a post reply, with author, time and attached files.
 */
using Microsoft.AspNetCore.Components;

namespace QuareVex.Shared.Models.Projects;

public class ProjectPostReplyViewModel
{
    public string? Id { get; set; }

    public DateTime DateCreatedUtc { get; set; }

    public string? Body { get; set; }

    /// <summary>
    /// Wraps Body as a MarkupString, which Blazor renders as raw HTML. A null Body becomes empty
    /// markup, so this value is never null.
    /// </summary>
    public MarkupString? BodyFormatted => (MarkupString?)new MarkupString(Body ?? "");

    public string? CreatedById { get; set; }

    public string? CreatedByName { get; set; }

    public string? ProjectPostId { get; set; }

    public List<ProjectPostReplyFileViewModel>? Files { get; set; }
}
