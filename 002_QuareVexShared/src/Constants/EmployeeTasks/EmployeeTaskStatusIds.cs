/*
 * GUID strings for employee task statuses. InProgress, ReadyForQa, Completed and Impediment share
 * names with ProjectStoryStatusIds but hold different ids.
 */
namespace QuareVex.Shared.Constants.EmployeeTasks;

public static class EmployeeTaskStatusIds
{
    public const string Todo = "30622049-c77b-4c27-80d7-53bb6f6c0a68";
    public const string InProgress = "bd62e751-50a3-40d1-96cb-5c79cce5a5a3";
    public const string ReadyForQa = "cc634bb4-be1a-4646-a492-833a1ea5db5c";
    public const string Completed = "00de5e9d-fee7-4df8-bc84-29c0ab2b22b8";
    public const string Impediment = "df822650-abe2-44ba-bed2-73fdcd520047";
}
