/*
 * A client row in a grid: contact details, user count, tenant, status as both id and name, and a
 * Google Drive folder id.
 */
namespace QuareVex.Shared.Models.Clients;

public class ClientGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ContactName { get; set; }
    public string ContactEmail { get; set; }
    public string ContactPhone { get; set; }
    public int NumberOfUsers { get; set; }
    public string TenantName { get; set; }
    public string StatusId { get; set; }
    public string StatusName { get; set; }
    public string GoogleDriveFolderId { get; set; }
}
