/*
 * A named state record with its abbreviation.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class State : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Abbr holds the abbreviation; nothing here limits its length.
        /// </summary>
        public string Abbr { get; set; }
    }
}
