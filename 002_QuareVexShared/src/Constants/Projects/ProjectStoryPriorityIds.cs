/*
 * GUID strings for story priorities. Sorting them as text does not give Low-to-Critical order;
 * Critical sorts first.
 */
namespace QuareVex.Shared.Constants.Projects;

public static class ProjectStoryPriorityIds
{
    public const string Low = "7d184365-e7bf-4bef-beff-0cdab31cf75a";
    public const string Medium = "fdbda005-e4e1-4ff1-b4aa-1d68d290d2bd";
    public const string High = "f6eacf4a-5d27-4aba-9d64-473869c0c469";
    public const string Critical = "403c824e-a2b3-4df6-9568-84dc85a593f4";
}
