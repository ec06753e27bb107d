/*
 * Three user and repository shapes; GitReviewer adds nothing to TfsUser, so a reviewer carries the
 * same id and names.
 */
namespace QuareVex.Shared.Models.Azure
{
    public class TfsUser
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string UniqueName { get; set; }
    }

    public class GitReviewer : TfsUser
    {
    }

    public class GitRepository
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
