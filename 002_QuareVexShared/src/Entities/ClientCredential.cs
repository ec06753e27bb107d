/*
 * A named credential owned by a client and optionally tied to one application, with a username,
 * description and a secure text value.
 */
using QuareVex.Shared.Entities.Base;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Entities
{
    public class ClientCredential : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Name and Username are both capped at 200 characters by MaxLength.
        /// </summary>
        [MaxLength(200)]
        public string Name { get; set; }
        public string? SecureText { get; set; }
        [MaxLength(200)]
        public string? Username { get; set; }
        public string? Description { get; set; }

        public string ClientId { get; set; }
        public virtual Client Client { get; set; }
        /// <summary>
        /// ApplicationId is nullable, so a credential may belong to the client alone; ClientId has
        /// no such option.
        /// </summary>
        public string? ApplicationId { get; set; }
        public virtual Application? Application { get; set; }
    }
}
