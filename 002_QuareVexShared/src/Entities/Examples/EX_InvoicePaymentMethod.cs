/*
 * Lookup entity naming a payment method, which EX_InvoicePayment refers to through
 * PaymentMethodId. Name is required.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_InvoicePaymentMethod : IBaseEntity<string>
    {
        [Key]
        public string Id { get; set; }

        [Required]
        public string Name { get; set; }

        public bool IsActive { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
    }
}
