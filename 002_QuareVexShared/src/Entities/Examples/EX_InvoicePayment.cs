/*
 * Payment recorded against an invoice by InvoiceId, holding its amount, date, method and
 * confirmation text.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_InvoicePayment : IBaseEntity<string>
    {
        [Key]
		public string Id { get; set; }
		
        /// <summary>
        /// InvoiceId has no navigation property and no Required attribute here.
        /// </summary>
        public string InvoiceId { get; set; }

        [Required(ErrorMessage = "Required")]
        public decimal Amount { get; set; }

        [Required(ErrorMessage = "Required")]
        public DateTime PaymentDateUtc { get; set; }
        public bool IsActive { get; set; }

        [Required(ErrorMessage = "Required")]
        public string PaymentMethodId { get; set; }
        /// <summary>
        /// The navigation is nullable even though PaymentMethodId is required, so it can be null
        /// when the method is not loaded.
        /// </summary>
        public virtual EX_InvoicePaymentMethod? PaymentMethod { get; set; }

        [Required(ErrorMessage = "Required")]
        public string Confirmation { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
    }
}
