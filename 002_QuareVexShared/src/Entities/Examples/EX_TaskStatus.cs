/*
 * Task status lookup whose Name must match the strings in EX_Task.ThemeColor to get a colour.
 * DisplayOrder holds its sort position.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_TaskStatus : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }
}
