/*
 * Holds one flattened report row: a work item together with its client, project, epic, sprint,
 * ticket, assignee and status, each as an id and a display name, plus its dates, hours and ticket
 * number.
 */
namespace QuareVex.Shared.Models.Reporting;

public class AllProjectsGridModel {
    public string Id { get; set; }
    public string Name { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    /// <summary>
    /// Null while the item is not completed.
    /// </summary>
    public DateTime? DateCompletedUtc { get; set; }
    public string ClientId { get; set; }
    public string ClientName { get; set; }
    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    public string EpicId { get; set; }
    public string EpicName { get; set; }
    public string SprintId { get; set; }
    public string SprintName { get; set; }
    public string TicketId { get; set; }
    public string TicketName { get; set; }
    public string AssignedToId { get; set; }
    public string AssignedToName { get; set; }
    public string StatusId { get; set; }
    public string StatusName { get; set; }
    /// <summary>
    /// Estimated and actual hours are both nullable, so a missing value stays null and is not
    /// reported as zero.
    /// </summary>
    public decimal? EstimatedHours { get; set; }
    public decimal? ActualHours { get; set; }
    public long? TicketNumber { get; set; }
}
