/*
 * GUID strings for the five story statuses. Statuses with the same names in EmployeeTaskStatusIds
 * use different ids, so the two classes are not interchangeable.
 */
namespace QuareVex.Shared.Constants.Projects;

public static class ProjectStoryStatusIds
{
    public const string Planned = "be850e74-3993-4922-b0cc-818481aa80f8";
    public const string InProgress = "29a4be04-c982-4017-a2c5-88c7bb6bd039";
    public const string ReadyForQa = "47502339-cbfb-48e3-8aa5-7fb7a6957799";
    public const string Completed = "71bebeca-09d4-4743-aa7c-ed87447049d0";
    public const string Impediment = "82aa2c4f-c759-4716-9c67-937c77626095";
}
