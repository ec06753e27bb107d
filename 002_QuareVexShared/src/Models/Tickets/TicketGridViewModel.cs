/*
 * One ticket grid row, with related records shown as names. It also holds story and comment counts
 * and flags for the row's indicators.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Client { get; set; }
    public string Project { get; set; }
    public string Type { get; set; }
    public string Severity { get; set; }
    public string Status { get; set; }
    public long TicketNumber { get; set; }

    public DateTime? DateCreated { get; set; }
    /// <summary>
    /// Always has a value, while the creation and shelve dates may be null.
    /// </summary>
    public DateTime DateLastModifiedUtc { get; set; }
    public DateTime? ShelveDateUtc { get; set; }

    public string AssignedTo { get; set; }
    public string SprintName { get; set; }

    public string CreatedBy { get; set; }
    public string StatusId { get; set; }

    /// <summary>
    /// These flags and counts describe the ticket's linked stories. They are stored values set by
    /// whoever fills the model.
    /// </summary>
    public bool HasCompletedStories { get; set; }
    public bool HasQAStories { get; set; }
    public bool HasImpediment { get; set; }
    public int StoryCount { get; set; }
    public int CommentCount { get; set; }
    public bool HasIncompleteStoryWithoutEstimate { get; set; }
    public bool IsStarred { get; set; }
}
