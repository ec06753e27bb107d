/*
 * Extends the ASP.NET Core Identity user with a tenant and optional client link, name and address
 * details, external user ids for integrations, notification switches and two broad access flags.
 */
using Microsoft.AspNetCore.Identity;

namespace QuareVex.Shared.Entities
{
    public class ApplicationUser : IdentityUser
    {
        public bool IsActive { get; set; }
        public DateTime? DateLastLoggedInUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }

        /// <summary>
        /// TenantId is declared non-nullable and ClientId nullable, and each id is paired with a
        /// virtual navigation property of the matching type.
        /// </summary>
        public string TenantId { get; set; }
        public virtual Tenant Tenant { get; set; }
        public string? ClientId { get; set; }
        public virtual Client? Client { get; set; }

        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string? Address { get; set; }
        public string? Address2 { get; set; }
        public string? City { get; set; }
        public string? State { get; set; }
        public string? Zip { get; set; }
        /// <summary>
        /// Birthday is stored as a local date, unlike the Utc-suffixed timestamps above.
        /// </summary>
        public DateTime? DateBirthdayLocal { get; set; }
        public string? ProfilePictureFileServiceId { get; set; }

        public string? DevOpsUserId { get; set; }
        public string? SlackUserId { get; set; }
        public bool EmailOnTicketCreated { get; set; }
        public bool NotifyOnFailedBuild { get; set; }

        /// <summary>
        /// Both flags are plain booleans, so they are false on a newly constructed user until set.
        /// </summary>
        public bool AllProjectsAllowed { get; set; }
        public bool AllApplicationsAllowed { get; set; }
    }
}
