/*
 * Display entry for one post event, with creation and optional deletion times, the acting user and
 * an event type string.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectPostEventViewModel
{
    public string? Id { get; set; }

    public DateTime DateCreatedUtc { get; set; }

    public DateTime? DateDeletedUtc { get; set; }

    public string? SourceUserId { get; set; }

    public string? SourceUserName { get; set; }

    public string? EventType { get; set; }
}
