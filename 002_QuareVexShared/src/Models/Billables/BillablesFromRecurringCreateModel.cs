/*
 * Pairs one target sprint id with a list of recurring billable ids.
 */
using System.Collections.Generic;

namespace QuareVex.Shared.Models.Billables
{
    public class BillablesFromRecurringCreateModel
    {
        public string SprintId { get; set; }
        public List<string> RecurringBillableIds { get; set; }
    }
}
