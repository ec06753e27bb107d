/*
 * Lists the ticket status identifiers as GUID-format const strings; their declaration order sets
 * no workflow or ranking, since each is a standalone value, and being const they are copied into
 * compiled callers, which must be rebuilt after any edit.
 */
namespace QuareVex.Shared.Constants.Tickets
{
    public static class TicketStatusIds
    {
        public const string New = "a3de9292-f32c-4535-a643-b0d901c591f2";
        public const string Acknowledged = "05afdb11-a93d-477d-a8de-7e6539851f36";
        public const string PendingCustomerResponse = "b6a70bf4-3fc0-4675-85bf-0892acc2c830";
        public const string Closed = "2e03a009-554a-4704-b4b1-0afa4408b5ec";
        public const string ReadyForTesting = "5da88303-ee9b-44df-abc5-6914d2928780";
        public const string InProgress = "6f483585-1639-4dc9-bbf7-03f8a4b1df10";
        public const string Shelved = "f6474873-7af8-4b0f-b3ee-0c363ba7c1bb";
        public const string NeedsEstimate = "fc45ddec-7766-47bc-99d4-73e0fbebfc54";
    }
}
