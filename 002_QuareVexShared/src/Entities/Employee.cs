/*
 * Employee record with names, contact and address details, job title and department, birth and
 * hire dates, a file-storage folder id, sick-day allowance, per-sprint cost and an optional linked
 * login user.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class Employee : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string FirstName { get; set; }
        public string? MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string? Phone { get; set; }
        public string? Title { get; set; }
        public string? Department { get; set; }
        public string? Address { get; set; }
        public string? Address2 { get; set; }
        public string? City { get; set; }
        public string? State { get; set; }
        public string? Zip { get; set; }
        /// <summary>
        /// DateOfBirth and DateHired carry no Utc suffix, unlike the base timestamps.
        /// </summary>
        public DateTime? DateOfBirth { get; set; }
        public DateTime? DateHired { get; set; }
        public string? GoogleDriveFolderId { get; set; }
        /// <summary>
        /// PaidSickDaysPerYear is a nullable int and CostPerSprint a nullable decimal, so null
        /// stays distinct from zero.
        /// </summary>
        public int? PaidSickDaysPerYear { get; set; }
        public decimal? CostPerSprint { get; set; }

        /// <summary>
        /// UserId is nullable, so an employee can exist without an ApplicationUser; User resolves
        /// the id when set.
        /// </summary>
        public string? UserId { get; set; }
        public virtual ApplicationUser? User { get; set; }
    }
}
