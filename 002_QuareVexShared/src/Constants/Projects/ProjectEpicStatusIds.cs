/*
 * GUID strings for the two epic states, Active and Closed.
 */
namespace QuareVex.Shared.Constants.Projects;

public static class ProjectEpicStatusIds
{
    public const string Active = "1be70451-bb44-4fba-91fe-801c7bec31ea";
    public const string Closed = "58cb4936-b56c-4f57-9931-883c46573d59";
}
