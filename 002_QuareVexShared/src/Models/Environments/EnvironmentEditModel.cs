/*
 * Holds an environment as edited in a form, with required and length-limited name and description,
 * and maps it onto the environment entity through ToEntity.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Environments;

public class EnvironmentEditModel
{
    public string Id { get; set; }

    /// <summary>
    /// The name must be present and at most 150 characters; the description may be empty but is
    /// capped at 2000.
    /// </summary>
    [Required(ErrorMessage = "Environment Name is required")]
    [StringLength(150)]
    public string Name { get; set; }

    [StringLength(2000)]
    public string Description { get; set; }

    public bool IsActive { get; set; } = true;
    public int CompareOrder { get; set; }
    public bool DevOpsAutoQueueOnReleaseUpdates { get; set; }
    public bool DevOpsManualQueueOnReleaseActions { get; set; }
    public bool IsReleaseDestination { get; set; }

    /// <summary>
    /// Copies each field one by one into a new entity, so a property added to this model or the
    /// entity is lost on save unless it is also assigned here.
    /// </summary>
    public Entities.Environment ToEntity()
    {
        return new Entities.Environment
        {
            Id = Id,
            Name = Name,
            IsActive = IsActive,
            Description = Description,
            CompareOrder = CompareOrder,
            DevOpsAutoQueueOnReleaseUpdates = DevOpsAutoQueueOnReleaseUpdates,
            DevOpsManualQueueOnReleaseActions = DevOpsManualQueueOnReleaseActions,
            IsReleaseDestination = IsReleaseDestination
        };
    }
}
