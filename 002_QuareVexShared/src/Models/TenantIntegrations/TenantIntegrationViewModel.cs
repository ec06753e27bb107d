/*
 * Displays a tenant integration, including its type id and its type-specific settings held as one
 * string.
 */
namespace QuareVex.Shared.Models.TenantIntegrations;

public class TenantIntegrationViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string TenantId { get; set; }
    public bool IsActive { get; set; }
    public string TenantIntegrationTypeId { get; set; }
    public string TypeData { get; set; }
}
