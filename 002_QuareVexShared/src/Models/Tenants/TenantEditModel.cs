/*
 * Binds the tenant form: Name is required and at most 200 characters, and IsActive starts true.
 * ToEntity copies all three fields into a Tenant.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Tenants;

public class TenantEditModel
{
    public string Id { get; set; }
    [Required, Display(Name = "Tenant Name"), StringLength(200)]
    public string Name { get; set; }
    public bool IsActive { get; set; } = true;

    public Tenant ToEntity()
    {
        return new Tenant
        {
            Id = Id,
            Name = Name,
            IsActive = IsActive
        };
    }
}
