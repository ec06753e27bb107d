/*
 * Holds the form input for creating or editing one billable, with data annotations deciding what
 * is valid. The memo (Name), client, sprint, rate, quantity, item and term must be present. The
 * other ids, flags and the email override are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Billables
{
    public class BillableEditModel
    {
        /// <summary>
        ///     BillableId
        /// </summary>
        public string BillableId { get; set; }

        /// <summary>
        /// Name carries the memo text, and the error message is the hint the user sees when it is
        /// missing.
        /// </summary>
        [Required(ErrorMessage = "Please enter a memo. NOTE: This will be displayed on the customer invoice.")]
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        ///     ProjectId
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        ///     InternalNote
        /// </summary>
        public string InternalNote { get; set; }

        public string SowId { get; set; }

        /// <summary>
        ///     ProjectEpicId
        /// </summary>
        public string ProjectEpicId { get; set; }

        /// <summary>
        ///     ProjectStoryId
        /// </summary>
        public string ProjectStoryId { get; set; }

        /// <summary>
        ///     TicketId
        /// </summary>
        public string TicketId { get; set; }

        [Required(ErrorMessage = "Select a client")]
        public string ClientId { get; set; }

        /// <summary>
        ///     EmployeeTaskId
        /// </summary>
        public string EmployeeTaskId { get; set; }

        [Required(ErrorMessage = "Select a sprint")]
        public string SprintId { get; set; }

        /// <summary>
        /// Rate and Quantity are nullable, so an empty input stays null and fails Required instead
        /// of being bound as zero.
        /// </summary>
        [Required(ErrorMessage = "Required")]
        public decimal? Rate { get; set; }

        [Required(ErrorMessage = "Required")]
        public decimal? Quantity { get; set; }

        /// <summary>
        /// Lifted decimal multiplication gives null when either factor is null; otherwise, for
        /// example, Rate 150 and Quantity 2.5 give 375.
        /// </summary>
        public decimal? Total => Rate * Quantity;

        public string CreatedById { get; set; }

        public bool IsPaid { get; set; }
        public bool IsInvoiced { get; set; }

        public long? BillableNumber { get; set; }

        [Required(ErrorMessage = "Item is required")]
        public string QbItemId { get; set; }

        [Required(ErrorMessage = "Term is required")]
        public string QbTermId { get; set; }


        public bool AllowCCPayments { get; set; }

        public string OverrideQbEmail { get; set; }

        public bool InvoiceSeparately { get; set; }

        public bool SendSprintReview { get; set; }
    }
}
