/*
 * One tenant grid row, showing its active-account count and creation date.
 */
namespace QuareVex.Shared.Models.Tenants;

public class TenantGridModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public int NumActiveAccounts { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public bool IsActive { get; set; }
}
