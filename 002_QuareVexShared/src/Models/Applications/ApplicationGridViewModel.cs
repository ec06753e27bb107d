/*
 * An application row in a grid, with flags for whether it has commits and whether it has releases.
 */
namespace QuareVex.Shared.Models.Applications;

public class ApplicationGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ClientName { get; set; }
    public bool HasCommits { get; set; }
    public bool HasRelease { get; set; }
}
