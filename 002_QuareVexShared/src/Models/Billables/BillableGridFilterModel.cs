/*
 * Collects the billables grid filter: search text, toggles for inactive, invoiced, billed and
 * completed-story-only rows, lists of client, project and sprint ids, and one SowId.
 */
using System.Collections.Generic;

namespace QuareVex.Shared.Models.Billables
{
    public class BillableGridFilterModel
    {
        public string SearchText { get; set; }
        public bool ShowInactive { get; set; }

        public bool ShowInvoiced { get; set; }

        public bool ShowBilled { get; set; }

        public bool OnlyShowCompletedStories { get; set; }

        public List<string> ClientIds { get; set; }
        public List<string> ProjectIds { get; set; }
        public List<string> SprintIds { get; set; }

        public string SowId { get; set; }
    }
}
