/*
 * One row of a project grid. It flattens client, product owner, lead developer, tenant and type
 * into display names, and keeps the type, client and drive folder ids alongside.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectGridViewModel
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? ClientName { get; set; }
    public string? ProductOwnerName { get; set; }
    public string? LeadDeveloperName { get; set; }
    public string? TenantName { get; set; }
    public string? TypeName { get; set; }
    public string? TypeId { get; set; }
    public string? GoogleDriveFolderId { get; set; }
    public string? ClientId { get; set; }
}
