/*
 * A named project owned by a client, flagged billable or not.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class Project : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }
        public bool IsBillable { get; set; }

        /// <summary>
        /// ClientId is declared non-nullable; Client is its virtual navigation.
        /// </summary>
        public string ClientId { get; set; }
        public virtual Client Client { get; set; }
    }
}
