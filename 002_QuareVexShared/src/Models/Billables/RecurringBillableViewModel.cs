/*
 * Display row for a recurring billable. The client, project, starting sprint and recurrence names
 * are already resolved, and it adds the amount, billing day, creator and last billing details.
 */
using System;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     RecurringBillableViewModel
    /// </summary>
    public class RecurringBillableViewModel
    {
        public string Id { get; set; }

        /// <summary>
        ///     ClientName
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        ///     ProjectName
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        ///     StartingSprintName
        /// </summary>
        public string StartingSprintName { get; set; }

        /// <summary>
        ///     Memo
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        ///     RecurranceTypeId
        /// </summary>
        public string RecurranceTypeId { get; set; }

        /// <summary>
        ///     RecurranceTypeName
        /// </summary>
        public string RecurranceTypeName { get; set; }

        /// <summary>
        ///     Amount
        /// </summary>
        public decimal? Amount { get; set; }

        /// <summary>
        /// Nullable, unlike the edit model's BillOnSpecifiedDayOfMonth, which is an int with a
        /// default of 1.
        /// </summary>
        public int? BillingDayOfMonth { get; set; }

        public string CreatedByName { get; set; }

        /// <summary>
        /// LastBilledDate and LastBilledSprintName are set independently and both optional, so a
        /// view may get either, both or neither.
        /// </summary>
        public DateTime? LastBilledDate { get; set; }

        public string LastBilledSprintName { get; set; }

        public bool InvoiceSeparately { get; set; }
    }

}
