/*
 * GUID strings for the three billable recurrence options, kept as text rather than Guid values.
 */
namespace QuareVex.Shared.Constants.Billables;

public static class BillableRecurrenceTypeIds
{
    public const string EverySprint = "53759ee1-c26e-4816-b23d-39cad2c6d0de";
    public const string EveryOtherSprint = "484ed296-84eb-4b2f-847c-f7ea8c5cd2f6";
    public const string BillOnSpecifiedDay = "e6e7d7a8-80bd-44e5-9e8f-d3dd5e4b3bb7";
}
