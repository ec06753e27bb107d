/*
 * Shared contract for stored entities keyed by TKey: creation time, nullable deletion time and an
 * active flag.
 */
using GenericRepository.CoreInterfaces;

namespace QuareVex.Shared.Entities.Base
{
    public interface IBaseEntity<TKey> : ISaveable<TKey>
    {
        DateTime DateCreatedUtc { get; set; }
        DateTime? DateDeletedUtc { get; set; }
        bool IsActive { get; set; }
    }
}
