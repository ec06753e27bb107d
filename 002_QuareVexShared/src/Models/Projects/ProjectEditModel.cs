/*
 * Form model for creating or editing a project. Only Name and ClientId are validated as required,
 * and every other field, including the UTC dates and decimal estimates, may be left null.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects;

public class ProjectEditModel
{
    public string? Id { get; set; }
    [Required(ErrorMessage = "Project Name is required")]
    public string? Name { get; set; }
    [Required(ErrorMessage = "Client Required")]
    public string? ClientId { get; set; }
    public DateTime? StartDateUtc { get; set; }
    public DateTime? WarrantyEndDateUtc { get; set; }
    /// <summary>
    /// Estimates and values are nullable decimals, which keeps "not estimated" distinct from zero.
    /// </summary>
    public decimal? EstimatedNumberOfSprints { get; set; }
    public decimal? EstimatedProjectDifficulty { get; set; }
    public decimal? EstimatedProjectValue { get; set; }
    public decimal? ActualProjectDifficulty { get; set; }
    public decimal? ActualProjectValue { get; set; }
    public decimal? DevelopmentHoursPerSprint { get; set; }
    public decimal? BillablePerSprint { get; set; }
    /// <summary>
    /// IsBillable and IsActive are plain bools, so a new model starts with both false rather than
    /// unset.
    /// </summary>
    public bool IsBillable { get; set; }
    public string? ProductOwnerId { get; set; }
    public string? LeadDeveloperId { get; set; }
    public string? ProjectTypeId { get; set; }
    public string? CustomerDescription { get; set; }
    public string? InternalDescription { get; set; }
    public string? TenantId { get; set; }
    public bool IsActive { get; set; }
    public string? StartingSprintId { get; set; }
    public string? EndingSprintId { get; set; }
    public string? SlackChannelName { get; set; }
    public string? GoogleDriveFolderId { get; set; }
}
