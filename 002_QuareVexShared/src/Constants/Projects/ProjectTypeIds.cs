/*
 * GUID strings for six project types. Executed, InProgress and Closed share names with statuses
 * elsewhere, but none of these ids equals those status ids.
 */
namespace QuareVex.Shared.Constants.Projects;

public static class ProjectTypeIds
{
    public const string CustomerCreated = "4da1368a-75f0-46b9-b4bb-81941015efdc";
    public const string Executed = "5a4355a6-e41a-4a33-b2c7-5fa11be79376";
    public const string InProgress = "a3df39a0-9ab0-4fc4-8a8b-b3a1fa9d06c0";
    public const string Closed = "c072b2f2-c65f-4402-951e-310c0fa66728";
    public const string PendingSow = "6cff3624-9f17-4f30-bd2f-8f75c08ef82b";
    public const string InDiscovery = "946b057b-2cbe-4bdf-a1df-e32d2239c2d4";
}
