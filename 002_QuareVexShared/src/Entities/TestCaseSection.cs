/*
 * A named, ordered section that groups test cases under a test suite.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class TestCaseSection : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }
        public int Order { get; set; }

        /// <summary>
        /// TestSuiteId is declared non-nullable, with TestSuite as its navigation.
        /// </summary>
        public string TestSuiteId { get; set; }
        public virtual TestSuite TestSuite { get; set; }
    }
}
