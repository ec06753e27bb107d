/*
 * A permission row tied to exactly one account type through the required AccountTypeId, with a
 * name capped at 500 characters and separate allowed and default flags.
 */
using GenericRepository.CoreInterfaces;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Entities
{
    public class AccountTypePermission : ISaveable<string>
    {
        public string Id { get; set; }

        [StringLength(500)]
        public string Name { get; set; }
        public bool IsAllowed { get; set; }
        public bool IsDefault { get; set; }

        [Required]
        public string AccountTypeId { get; set; }
        public virtual AccountType AccountType { get; set; }
    }
}
