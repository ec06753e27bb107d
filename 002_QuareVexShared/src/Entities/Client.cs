/*
 * A tenant's client record with contact details, a billing address, collaboration and branding
 * settings, billing rates, a publish time with its time zone, and ids for accounting and
 * file-storage integrations.
 */
using QuareVex.Shared.Entities.Base;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Entities
{
    public class Client : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Required makes validation reject a client with no TenantId; the Tenant navigation
        /// resolves that id.
        /// </summary>
        [Required]
        public string TenantId { get; set; }
        public virtual Tenant Tenant { get; set; }

        /// <summary>
        /// Names longer than 200 characters fail MaxLength validation.
        /// </summary>
        [MaxLength(200)]
        public string Name { get; set; }
        public string? ContactName { get; set; }
        public string? ContactEmail { get; set; }
        public string? ContactPhone { get; set; }
        public string? BillingAddress { get; set; }
        public string? BillingAddress2 { get; set; }
        public string? BillingCity { get; set; }
        public string? BillingState { get; set; }
        public string? BillingZip { get; set; }
        public bool AllowProjectCollaboration { get; set; }
        public string? CompanyLogoUrl { get; set; }
        public string? CompanyUrl { get; set; }
        /// <summary>
        /// Both rates are nullable decimals, so null stays distinct from a zero amount.
        /// </summary>
        public decimal? HourlyRate { get; set; }
        public decimal? MonthlyBillings { get; set; }
        /// <summary>
        /// PublishTime is a time of day without a zone; PublishTimezone is a separate string, so
        /// the two are read together.
        /// </summary>
        public TimeSpan? PublishTime { get; set; }
        public string? PublishTimezone { get; set; }
        public string? QuickbooksCustomerId { get; set; }
        public string? GoogleDriveFolderId { get; set; }
        public string? StatusId { get; set; }
        public string? QbDefaultTermId { get; set; }
    }
}
