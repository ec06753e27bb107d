/*
 * Names a release and holds one independent flag per action; nothing in this class stops several
 * flags from being true at once.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ReleaseActionsModel
{
    public string ReleaseId { get; set; }
    public bool Notify { get; set; }
    public bool RetractNotify { get; set; }
    public bool PublishToQA { get; set; }
    public bool PublishToBeta { get; set; }
    public bool PublishNow { get; set; }
    public bool PublishTonight { get; set; }
    public bool CancelRelease { get; set; }
}
