/*
 * Invoice header entity linking a customer, a status and an optional payment term, each through a
 * string foreign key beside a virtual navigation property. The dates are nullable so their
 * Required checks fail when left empty, and Id gets no default value here, unlike EX_Customer.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_Invoice : IBaseEntity<string>
    {
        [Key]
		public string Id { get; set; }

        [Required(ErrorMessage = "Invoice Number is required")]
        public string InvoiceNumber { get; set; }

        [Required(ErrorMessage = "Invoice Date is required")]
        public DateTime? InvoiceDate { get; set; }

        [Required(ErrorMessage = "Due Date is required")]
        public DateTime? DueDate { get; set; }

        [Required(ErrorMessage = "Customer is required")]
        public string CustomerId { get; set; }
        public virtual EX_Customer Customer { get; set; }

        [Required(ErrorMessage = "Select a status")]
        public string InvoiceStatusId { get; set; }
        public virtual EX_InvoiceStatus InvoiceStatus { get; set; }

        /// <summary>
        /// Nullable, so an invoice may have no term.
        /// </summary>
        public string? InvoiceTermId { get; set; }
        public virtual EX_InvoiceTerm? InvoiceTerm { get; set; }

        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }
    }
}
