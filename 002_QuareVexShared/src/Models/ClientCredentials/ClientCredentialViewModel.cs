/*
 * Carries a stored client credential between the UI and the entity layer. Annotations require the
 * name and client id and limit text lengths to 200 or 4096 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.ClientCredentials
{
    public class ClientCredentialViewModel
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }

        [Required]
        [MaxLength(200)]
        public string Name { get; set; }

        [MaxLength(4096)]
        public string SecureText { get; set; }

        [MaxLength(200)]
        public string Username { get; set; }

        [MaxLength(4096)]
        public string Description { get; set; }

        [Required]
        public string ClientId { get; set; }

        public string ApplicationId { get; set; }

        /// <summary>
        /// Copies all nine properties one-to-one into a new ClientCredential. No validation or
        /// transformation happens here, so any annotation checks happen elsewhere.
        /// </summary>
        public ClientCredential ToEntity()
        {
            return new ClientCredential
            {
                Id = Id,
                DateCreatedUtc = DateCreatedUtc,
                DateDeletedUtc = DateDeletedUtc,
                Name = Name,
                SecureText = SecureText,
                Username = Username,
                Description = Description,
                ClientId = ClientId,
                ApplicationId = ApplicationId
            };
        }
    }
}
