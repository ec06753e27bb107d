using System.ComponentModel.DataAnnotations.Schema;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    /// <summary>
    /// A numbered ticket with a name, optional description and status id, plus two values kept only
    /// in memory.
    /// </summary>
    public class Ticket : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public long TicketNumber { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public string TicketStatusId { get; set; }

        /// <summary>
        /// NotMapped excludes IsSelected and SprintReviewOrder from storage, so they come back as
        /// false and 0 after a load.
        /// </summary>
        [NotMapped]
        public bool IsSelected { get; set; }
        [NotMapped]
        public int SprintReviewOrder { get; set; }
    }
}
