/*
 * Invoice line entity with quantity, price, optional discount and tax fields, plus two computed
 * totals that are not stored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_InvoiceItem : IBaseEntity<string>
    {
        [Key]
		public string Id { get; set; }

        [Required(ErrorMessage = "Description is required")]
        public string Description { get; set; }

        /// <summary>
        /// On a non-nullable decimal, Required always passes because 0 counts as a value.
        /// </summary>
        [Required(ErrorMessage = "Required")]
        public decimal Quantity { get; set; }

        [Required(ErrorMessage = "Required")]
        public decimal UnitPrice { get; set; }

        public decimal? Discount { get; set; }
        public bool IsTaxable { get; set; }
        public decimal? TaxRate { get; set; }

        [NotMapped]
        public decimal ItemTotal => Quantity * UnitPrice;

        [NotMapped]
        public decimal Amount => Quantity * UnitPrice - Discount.GetValueOrDefault();

        public string? InvoiceId { get; set; }
        public virtual EX_Invoice? Invoice { get; set; }

        [Required(ErrorMessage = "SKU is required")]
        public string SKU { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }
    }
}
