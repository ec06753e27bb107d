/*
 * A numbered task with a name, optional description and status id, plus two values kept only in
 * memory.
 */
using System.ComponentModel.DataAnnotations.Schema;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class EmployeeTask : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public long TaskNumber { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public string TaskStatusId { get; set; }

        /// <summary>
        /// NotMapped keeps IsSelected and SprintReviewOrder out of the database mapping, so they
        /// reset to false and 0 on every load.
        /// </summary>
        [NotMapped]
        public bool IsSelected { get; set; }
        [NotMapped]
        public int SprintReviewOrder { get; set; }
    }
}
