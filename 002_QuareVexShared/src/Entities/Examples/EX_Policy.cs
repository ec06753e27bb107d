/*
 * Entity storing a policy number, name and description alongside the common Id, date and active
 * fields.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_Policy : IBaseEntity<string>
    {
		public string Id { get; set; }
		public DateTime DateCreatedUtc { get; set; }
		public DateTime? DateDeletedUtc { get; set; }
		public bool IsActive { get; set; }
		public string PolicyNumber { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
    }
}
