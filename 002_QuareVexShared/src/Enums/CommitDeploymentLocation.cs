/*
 * Orders deployment targets with explicit values, Local 0 through Production 3.
 */
namespace QuareVex.Shared.Enums
{
    public enum CommitDeploymentLocation
    {
        Local = 0,
        Develop = 1, 
        Release = 2,
        Production = 3
    }
}
