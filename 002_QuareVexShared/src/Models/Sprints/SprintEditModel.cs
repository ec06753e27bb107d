/*
 * Edit model for a sprint that turns itself into a Sprint entity.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Sprints;

public class SprintEditModel {
    public string Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// New sprints start active unless the caller clears this.
    /// </summary>
    public bool IsActive { get; set; } = true;
    public DateTime? Start { get; set; }
    public DateTime? End { get; set; }
    public bool IsClosed { get; set; }

    /// <summary>
    /// Builds a new entity from only these six fields, so any other Sprint fields keep their
    /// defaults.
    /// </summary>
    public Sprint ToEntity() {
        return new Sprint() {
            Id = Id,
            IsActive = IsActive,
            Name = Name,
            Start = Start,
            End = End,
            IsClosed = IsClosed
        };
    }
}
