/*
 * Binds the form for a tenant integration. Only Name is required. TypeData holds the settings for
 * the chosen integration type as a single string.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.TenantIntegrations;

public class TenantIntegrationEditModel
{
    public string Id { get; set; }

    [Required(ErrorMessage = "Name is required")]
    public string Name { get; set; }
    public string Description { get; set; }
    public string TenantId { get; set; }
    public string TenantIntegrationTypeId { get; set; }
    public string TypeData { get; set; }
    public bool IsActive { get; set; }
}
