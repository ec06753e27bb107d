/*
 * Carries a non-nullable publish time, which is DateTime.MinValue when it is not set.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ReleaseActionDetailsModel
{
    public DateTime PublishDateTimeUtc { get; set; }
}
