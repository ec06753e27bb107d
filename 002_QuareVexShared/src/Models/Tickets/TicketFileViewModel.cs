/*
 * Describes one file attached to a ticket. It pairs the stored file's identifier and URL with its
 * original name and uploader, while size and creation time are nullable and may be absent.
 */
using System;

namespace QuareVex.Shared.Models.Tickets
{
    public class TicketFileViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long? FileSize { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string AddedById { get; set; }
        public string AddedByName { get; set; }
        public string Url { get; set; }
        public string TicketId { get; set; }
        public string FileServiceId { get; set; }
        public string OriginalFileName { get; set; }
    }
}
