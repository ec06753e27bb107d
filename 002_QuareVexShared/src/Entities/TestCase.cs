/*
 * A named, ordered test case inside a test case section.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class TestCase : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// Order is a plain int sort key within the section; nothing here enforces uniqueness.
        /// </summary>
        public int Order { get; set; }

        public string TestCaseSectionId { get; set; }
        public virtual TestCaseSection TestCaseSection { get; set; }
    }
}
