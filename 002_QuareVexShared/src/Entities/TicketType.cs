/*
 * A named ticket type that can point to a parent type, with two predefined instances exposed as
 * static fields.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class TicketType : IBaseEntity<string>
    {
        /// <summary>
        /// These instances set only Id and Name, so IsActive is false, DateCreatedUtc holds
        /// DateTime's default and the parent id is null. The fields are readonly, but the objects'
        /// setters remain public and any change is seen by every user.
        /// </summary>
        public static readonly TicketType DefectStory = new() { Id = "e9687ae8-9a1d-4517-a6d7-51ed44af223b", Name = "Defect Story" };
        public static readonly TicketType FeatureStory = new() { Id = "2b6ac19e-20ee-4639-b5af-853114b81772", Name = "Feature Story" };

        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The parent type; null for a top-level type.
        /// </summary>
        public string? TicketTypeId { get; set; }
    }
}
