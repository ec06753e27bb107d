/*
 * Describes one file attached to a billable for display: its stored and original names, nullable
 * size and creation time, uploader id and name, and a link.
 */
using System;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     BillableFileViewModel
    /// </summary>
    public class BillableFileViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long? FileSize { get; set; }
        public DateTime? CreatedDate { get; set; }

        public string AddedById { get; set; }
        public string AddedByName { get; set; }

        public string BillableId { get; set; }

        public string Url { get; set; }
        public string OriginalFileName { get; set; }
    }
}
