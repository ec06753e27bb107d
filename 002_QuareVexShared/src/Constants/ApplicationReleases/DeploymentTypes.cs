/*
 * String labels for the two deployment kinds, Release and Hotfix.
 */
namespace QuareVex.Shared.Constants.ApplicationReleases;

public static class DeploymentTypes
{
    public const string Release = "Release";
    public const string Hotfix = "Hotfix";

}
