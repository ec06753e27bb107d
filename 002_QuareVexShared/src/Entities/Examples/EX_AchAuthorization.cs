/*
 * Entity holding an ACH payment authorization: payer contact details, amount and schedule, bank
 * account data and a captured signature. Required fields report the message "Required" when
 * validated.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_AchAuthorization : IBaseEntity<string>
    {
        public string Id { get; set; }
		public DateTime DateCreatedUtc { get; set; }
		public DateTime? DateDeletedUtc { get; set; }
		public bool IsActive { get; set; }

        [Required(ErrorMessage = "Required")]
		public string Name { get; set; }

        [Required(ErrorMessage = "Required")]
		public string Email { get; set; }

        [Required(ErrorMessage = "Required")]
		public string Address { get; set; }

        [Required(ErrorMessage = "Required")]
		public string City { get; set; }

        [Required(ErrorMessage = "Required")]
		public string State { get; set; }

        [Required(ErrorMessage = "Required")]
		public string Zip { get; set; }

        public bool IsBusiness { get; set; }

        public bool IsPersonal { get; set; }

        /// <summary>
        /// Amount, ProcessingDate and NumberOfInstallments are nullable so that Required can fail
        /// when no value is entered, since a non-nullable type would always hold a default.
        /// </summary>
        [Required(ErrorMessage = "Required")]
		public decimal? Amount { get; set; }

        [Required(ErrorMessage = "Required")]
		public string Frequency { get; set; }

        [Required(ErrorMessage = "Required")]
		public DateTime? ProcessingDate { get; set; }

        [Required(ErrorMessage = "Required")]
		public int? NumberOfInstallments { get; set; }

        /// <summary>
        /// MinLength(9) rejects an 8-character value and accepts 9 or more characters, with no
        /// upper limit set.
        /// </summary>
        [Required(ErrorMessage = "Required")]
        [MinLength(9)]
		public string RoutingNumber { get; set; }

        [Required(ErrorMessage = "Required")]
		public string AccountNumber { get; set; }

		public DateTime? SignatureDateTimeUtc { get; set; }

        /// <summary>
        /// IsChecking and IsSavings, like IsBusiness and IsPersonal, are separate flags, and
        /// nothing here keeps exactly one of each pair set.
        /// </summary>
        public bool IsChecking { get; set; }

        public bool IsSavings { get; set; }

        public string SignatureBase64 { get; set; }

		public string IpAddress { get; set; }
	}
}
