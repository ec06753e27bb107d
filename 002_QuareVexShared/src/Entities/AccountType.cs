/*
 * Entity for a named account type that owns its permissions. ApplyChangesFrom copies only Id and
 * Name from the edit model. The permission collection starts as an empty set.
 */
using GenericRepository.CoreInterfaces;
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Models.AccountTypes;

namespace QuareVex.Shared.Entities
{
    public class AccountType : ISaveable<string>
    {
        public string Id { get; set; }

        [StringLength(150)]
        public string Name { get; set; }

        public void ApplyChangesFrom(AccountTypeEditModel model)
        {
            Id = model.Id;
            Name = model.Name;
        }

        public ICollection<AccountTypePermission> AccountTypePermissions { get; set; } =
            new HashSet<AccountTypePermission>();
    }
}
