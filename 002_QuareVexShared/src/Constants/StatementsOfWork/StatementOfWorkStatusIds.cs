/*
 * GUID strings for statement-of-work statuses: four plain states followed by three inferred ones.
 */
namespace QuareVex.Shared.Constants.StatementsOfWork;

public static class StatementOfWorkStatusIds
{
    public const string Draft = "88c188b7-6fca-481e-9498-d18cafc50c9d";
    public const string Submitted = "f41f5523-06cd-4027-869e-89bb62c00a9d";
    public const string Executed = "88111015-77ab-4e63-976f-47321c23340d";
    public const string Denied = "b85ea1dd-c38b-4a92-bd6b-25aff6440f76";

    //Inferred Statuses
    public const string InDevelopment = "ec62f0e3-28e9-46c1-ab3b-3128eeec90ab";
    public const string Completed = "2ac943a9-bcf0-4b2c-a44a-ff4ff425c8b4";
    /// <summary>
    /// Billed shares its name with SprintFinancialStatusIds.Billed, and Completed with
    /// ProjectStoryStatusIds.Completed, but the ids differ.
    /// </summary>
    public const string Billed = "b39aa29d-a954-4893-8b6e-ff441e956c44";
}
