/*
 * Holds the web-contact status identifiers as GUID-format const strings; New and Closed share
 * names, not values, with TicketStatusIds.
 */
namespace QuareVex.Shared.Constants.WebContacts
{
    public static class WebContactStatusIds
    {
        public const string New = "b5e768c4-f6d7-405a-ba3b-ae23832bb5ce";
        public const string Contacted = "572263ba-8e1d-4f42-a848-187fbf456cdd";
        public const string FollowUp = "62d88912-eaea-4705-8269-2ce420c50467";
        public const string Closed = "c860c4b3-f01c-4059-ac09-bec5e44c6065";
    }
}
