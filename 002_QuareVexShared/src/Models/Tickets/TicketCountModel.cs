/*
 * Bundles eight per-category ticket counts into one object. Each is an independent int that stays
 * zero when not set, and no total is kept.
 */
namespace QuareVex.Shared.Models.Tickets
{
    public class TicketCountModel
    {
        public int UnreadTicketCount { get; set; }
        public int PendingTicketCount { get; set; }
        public int OpenTicketCount { get; set; }
        public int StarredTicketCount { get; set; }
        public int ClosedTicketCount { get; set; }
        public int ReadyForTestingTicketCount { get; set; }
        public int ShelvedTicketCount { get; set; }
        public int NeedsEstimateCount { get; set; }
    }
}
