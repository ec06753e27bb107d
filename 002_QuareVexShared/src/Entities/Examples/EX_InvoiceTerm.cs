/*
 * Payment term lookup that EX_Invoice may reference through InvoiceTermId. Both Name and
 * NumberOfDays are optional and carry no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_InvoiceTerm : IBaseEntity<string>
    {
        [Key]
        public string Id { get; set; }
        public string? Name { get; set; }
        public int? NumberOfDays { get; set; }
        public bool IsActive { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
    }
}
