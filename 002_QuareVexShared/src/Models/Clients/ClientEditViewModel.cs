/*
 * Edit model for a client that converts in both directions with the Client entity. ToEntity builds
 * a new entity from this model. FromEntity overwrites this model from an entity and returns it, so
 * a caller can write new ClientEditViewModel().FromEntity(client). Publish time is the one field
 * with a different shape on each side: the model holds a DateTime, while the entity holds only a
 * time of day.
 */
using System;
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Clients
{
    public class ClientEditViewModel
    {
        [Key] public string Id { get; set; }

        [Required] public DateTime DateCreatedUtc { get; set; }

        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        [Required(ErrorMessage = "Required")]
        [MaxLength(200)]
        public string Name { get; set; }

        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string BillingAddress { get; set; }
        public string BillingAddress2 { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZip { get; set; }
        public bool AllowProjectCollaboration { get; set; }
        public string CompanyLogoUrl { get; set; }
        public string CompanyUrl { get; set; }

        public decimal? HourlyRate { get; set; }
        public decimal? MonthlyBillings { get; set; }

        public string TenantId { get; set; }
        public virtual Tenant Tenant { get; set; }

        public DateTime? PublishTime { get; set; }
        public string PublishTimezone { get; set; }


        public string QuickbooksCustomerId { get; set; }
        public string GoogleDriveFolderId { get; set; }

        public string StatusId { get; set; }
        public string QbDefaultTermId { get; set; }


        /// <summary>
        /// Copies the identity, contact, billing, rate, tenant, integration and status fields.
        /// DateCreatedUtc, DateDeletedUtc and the Tenant navigation are not set on the new entity.
        /// </summary>
        public Entities.Client ToEntity()
        {
            var res = new Entities.Client
            {
                Id = Id,

                IsActive = IsActive,
                Name = Name,
                ContactName = ContactName,
                ContactPhone = ContactPhone,
                ContactEmail = ContactEmail,

                BillingAddress = BillingAddress,
                BillingAddress2 = BillingAddress2,
                BillingCity = BillingCity,
                BillingState = BillingState,
                BillingZip = BillingZip,
                AllowProjectCollaboration = AllowProjectCollaboration,
                CompanyLogoUrl = CompanyLogoUrl,
                CompanyUrl = CompanyUrl,

                HourlyRate = HourlyRate,
                MonthlyBillings = MonthlyBillings,

                TenantId = TenantId,
                QuickbooksCustomerId = QuickbooksCustomerId,
                GoogleDriveFolderId = GoogleDriveFolderId,
                StatusId = StatusId,
                QbDefaultTermId = QbDefaultTermId
            };

            // Keeps only the time of day and drops the date, so a value at 14:30 on any day
            // becomes 14:30:00. A null PublishTime stays null through the null-conditional.
            res.PublishTime = PublishTime?.TimeOfDay;
            res.PublishTimezone = PublishTimezone;

            return res;
        }


        /// <summary>
        /// The entity must not be null, because its members are read right away. DateCreatedUtc,
        /// DateDeletedUtc and Tenant keep whatever values this instance already had.
        /// </summary>
        public ClientEditViewModel FromEntity(Entities.Client entity)
        {
            Id = entity.Id;

            IsActive = entity.IsActive;

            Name = entity.Name;
            ContactName = entity.ContactName;
            ContactPhone = entity.ContactPhone;
            ContactEmail = entity.ContactEmail;

            BillingAddress = entity.BillingAddress;
            BillingAddress2 = entity.BillingAddress2;
            BillingCity = entity.BillingCity;
            BillingState = entity.BillingState;
            BillingZip = entity.BillingZip;
            AllowProjectCollaboration = entity.AllowProjectCollaboration;
            CompanyLogoUrl = entity.CompanyLogoUrl;
            CompanyUrl = entity.CompanyUrl;

            HourlyRate = entity.HourlyRate;
            MonthlyBillings = entity.MonthlyBillings;

            TenantId = entity.TenantId;
            QuickbooksCustomerId = entity.QuickbooksCustomerId;
            GoogleDriveFolderId = entity.GoogleDriveFolderId;
            StatusId = entity.StatusId;
            QbDefaultTermId = entity.QbDefaultTermId;

            // Adding a nullable TimeSpan to a DateTime is lifted: null stays null, and 09:15
            // becomes DateTime.MinValue's date at 09:15. This reverses the time-of-day step in
            // ToEntity.
            PublishTime = default(DateTime) + entity.PublishTime;
            PublishTimezone = entity.PublishTimezone;

            return this;
        }
    }
}
