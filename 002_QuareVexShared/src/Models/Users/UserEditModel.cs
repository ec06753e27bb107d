/*
 * Carries a user's account, contact, integration, notification and permission data for editing.
 * Validation attributes cover email format, required names and account type, and field lengths.
 * Two JSON-ignored helpers derive a display name and a one-line address. ToEntity copies the
 * scalar fields into a new ApplicationUser and derives its name, user name and normalized fields
 * from the inputs. The permission lists, account type and profile image URL are not carried over.
 */
using QuareVex.Shared.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace QuareVex.Shared.Models.Users
{
    public class UserEditModel
    {
        #region // ** GENERAL
        public string Id { get; set; }
        [Required]
        [EmailAddress]
        [StringLength(256)]
        public string Email { get; set; }
        /// <summary>
        /// Defaults to true, so a new model describes an active user unless the caller clears it.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        #endregion // ** GENERAL

        #region // ** PERSONAL
        [Required]
        [Display(Name = "First Name")]
        [StringLength(100)]
        public string FirstName { get; set; }
        [Required]
        [Display(Name = "Last Name")]
        [StringLength(100)]
        public string LastName { get; set; }
        [StringLength(200)]
        public string Address { get; set; }
        [StringLength(200)]
        public string Address2 { get; set; }
        [StringLength(100)]
        public string City { get; set; }
        [StringLength(30)]
        public string State { get; set; }
        [StringLength(20)]
        public string Zip { get; set; }
        [Display(Name = "Phone Number")]
        [StringLength(50)]
        public string PhoneNumber { get; set; }
        public DateTime? DateBirthdayLocal { get; set; }
        public string ProfileImageUrl { get; set; }
        #endregion // ** PERSONAL

        #region // ** INTEGRATIONS
        public string DevOpsUserId { get; set; }
        public string SlackUserId { get; set; }
        #endregion // ** INTEGRATIONS

        #region // ** NOTIFICATIONS
        public bool EmailOnTicketCreated { get; set; }
        public bool NotifyOnFailedBuild { get; set; }
        #endregion // ** NOTIFICATIONS

        #region // ** HELPERS
        /// <summary>
        /// Not serialized by System.Text.Json. A null FirstName gives a name starting with a space,
        /// because concatenation treats null as empty.
        /// </summary>
        [JsonIgnore]
        public string Name => FirstName + " " + LastName;
        /// <summary>
        /// Address2 is included only when it is non-null and non-empty. For example, Address A,
        /// City C, State S and Zip Z with an empty Address2 give "A C, S Z".
        /// </summary>
        [JsonIgnore]
        public string AddressString => Address2 != null && Address2 != "" ?
            Address + " " + Address2 + " " + City + ", " + State + " " + Zip :
            Address + " " + City + ", " + State + " " + Zip;
        #endregion // ** HELPERS

        public string ProfilePictureFileServiceId { get; set; }

        #region // ** PERMISSIONS
        [Required(ErrorMessage = "Account Type is required")]
        [Display(Name = "Account Type")]
        public string AccountType { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check. ToEntity does
        /// not copy this list or the allowed-ID lists.
        /// </summary>
        public List<string> Permissions { get; set; } = new();
        public bool AllProjectsAllowed { get; set; } = false;
        public List<string> AllowedProjectIds { get; set; } = new();
        public bool AllApplicationsAllowed { get; set; } = false;
        public List<string> AllowedApplicationIds { get; set; } = new();
        #endregion // ** PERMISSIONS

        #region // ** HISTORY
        public DateTime? DateLastLoggedInUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        #endregion // ** HISTORY

        /// <summary>
        /// Builds a fresh entity rather than updating one, so any property it does not set keeps
        /// the entity's default.
        /// </summary>
        public ApplicationUser ToEntity()
        {
            // UserName mirrors Email. Both normalized fields are Email upper-cased with the
            // current culture, or null when Email is null.
            return new ApplicationUser
            {
                Id = Id,
                IsActive = IsActive,
                TenantId = TenantId,
                ClientId = ClientId,
                DateLastLoggedInUtc = DateLastLoggedInUtc,
                DateDeletedUtc = DateDeletedUtc,
                Email = Email,
                FirstName = FirstName,
                LastName = LastName,
                Address = Address,
                Address2 = Address2,
                City = City,
                State = State,
                Zip = Zip,
                PhoneNumber = PhoneNumber,
                DateBirthdayLocal = DateBirthdayLocal,
                ProfilePictureFileServiceId = ProfilePictureFileServiceId,
                Name = FirstName + " " + LastName,
                UserName = Email,
                NormalizedUserName = Email?.ToUpper(),
                NormalizedEmail = Email?.ToUpper(),
                DevOpsUserId = DevOpsUserId,
                SlackUserId = SlackUserId,
                EmailOnTicketCreated = EmailOnTicketCreated,
                NotifyOnFailedBuild = NotifyOnFailedBuild,
                AllApplicationsAllowed = AllApplicationsAllowed,
                AllProjectsAllowed = AllProjectsAllowed
            };
        }
    }
}
