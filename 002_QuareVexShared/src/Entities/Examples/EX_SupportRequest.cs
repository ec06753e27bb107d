/*
 * Support request entity tying a request to the submitting user and tenant, with an optional
 * assignee. IsOpen and IsAssigned are stored flags, not derived from AssignedToUserId, so code
 * that assigns a request must keep them in step.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_SupportRequest : IBaseEntity<string>
    {
		public string Id { get; set; }
		public DateTime DateCreatedUtc { get; set; }
		public DateTime? DateDeletedUtc { get; set; }
		public bool IsActive { get; set; }

		public string UserId { get; set; }
		public virtual ApplicationUser User { get; set; }

		public string TenantId { get; set; }
		public virtual Tenant Tenant { get; set; }

		public bool IsOpen { get; set; }
		public bool IsAssigned { get; set; }

		public string? AssignedToUserId { get; set; }
		public virtual ApplicationUser? AssignedToUser { get; set; }

		public string Description { get; set; }
	}
}
