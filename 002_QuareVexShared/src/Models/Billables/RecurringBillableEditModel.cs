/*
 * Holds the form input for creating or editing a recurring billable. Data annotations require the
 * client, memo, amount, recurrence type, starting sprint, item and term. BillOnSpecifiedDayOfMonth
 * starts at 1, so a new model offers day 1 unless the user enters another day.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     RecurringBillableEditModel
    /// </summary>
    public class RecurringBillableEditModel
    {
        public string Id { get; set; }

        [Required(ErrorMessage = "Client is required")]
        public string ClientId { get; set; }

        /// <summary>
        ///     ProjectId
        /// </summary>
        public string ProjectId { get; set; }

        [Required(ErrorMessage = "Memo is required")]
        public string Memo { get; set; }

        /// <summary>
        ///     InternalNote
        /// </summary>
        public string InternalNote { get; set; }

        /// <summary>
        /// Amount is nullable and Required, so an empty amount fails validation instead of being
        /// bound as zero. RecurranceTypeId below keeps that spelling, and callers must match it.
        /// </summary>
        [Required(ErrorMessage = "Amount is required")]
        public decimal? Amount { get; set; }

        [Required(ErrorMessage = "Required")]
        public string RecurranceTypeId { get; set; }

        public string CreatedById { get; set; }

        public string CreatedByName { get; set; }

        [Required(ErrorMessage = "Starting Sprint is required")]
        public string StartingSprintId { get; set; }

        public string StartingSprintName { get; set; }

        /// <summary>
        ///     BillOnSpecifiedDayOfMonth
        /// </summary>
        public int BillOnSpecifiedDayOfMonth { get; set; } = 1;

        [Required(ErrorMessage = "Required")]
        public string QbItemId { get; set; }

        [Required(ErrorMessage = "Required")]
        public string QbTermId { get; set; }


        public bool AllowCCPayments { get; set; }

        public string OverrideQbEmail { get; set; }

        public bool InvoiceSeparately { get; set; }
    }
}
