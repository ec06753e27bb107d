/*
 * Holds one sprint grid row and works out whether the sprint is running now.
 */
namespace QuareVex.Shared.Models.Sprints;

public class SprintGridViewModel {
    public string Id { get; set; }
    public string Name { get; set; }
    public bool? IsActive { get; set; }
    public DateTime? Start { get; set; }
    public DateTime? End { get; set; }
    public bool? IsClosed { get; set; }
    /// <summary>
    /// Compared against UTC now, with both ends exclusive. If Start or End is null the result is
    /// false, not null.
    /// </summary>
    public bool? IsCurrent => Start < DateTime.UtcNow && End > DateTime.UtcNow;
}
