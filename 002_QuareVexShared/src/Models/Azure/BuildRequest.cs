/*
 * Carries a build's id, its URL and the user the build was requested for.
 */
namespace QuareVex.Shared.Models.Azure
{
    public class BuildRequest
    {
        public string Id { get; set; }

        public string Url { get; set; }

        public TfsUser RequestedFor { get; set; }
    }
}
