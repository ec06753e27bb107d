/*
 * GUID strings for sprint financial states. Billed here is a different id from
 * StatementOfWorkStatusIds.Billed.
 */
namespace QuareVex.Shared.Constants.Sprints;

public static class SprintFinancialStatusIds
{
    public const string Draft = "e18f09e9-a14c-4837-b9af-3b91ff326717";
    public const string Pending = "e4de69f3-d09c-4dc4-bb4f-8d7699a9771b";
    public const string Billed = "480a2044-cbff-44f0-83e0-888fd670c9d8";
}
