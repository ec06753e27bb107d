/*
 * Lookup entity for invoice statuses, which EX_Invoice references through InvoiceStatusId. Name is
 * required and reports "Name is required" when missing.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_InvoiceStatus : IBaseEntity<string>
    {
        //internal
        [Key]
		public string Id { get; set; }

        //UI
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }

        //common
        public bool IsActive { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
    }
}
