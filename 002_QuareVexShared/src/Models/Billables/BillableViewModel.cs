/*
 * Read-only view of one billable that turns related ids into display names for project, story,
 * client, ticket, task, sprint, epic, creator and recurrence type. It adds invoicing and
 * Quickbooks id fields. Two computed members are derived from stored values instead of being set.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     BillableViewModel
    /// </summary>
    public class BillableViewModel
    {
        //properties

        /// <summary>
        ///     BillableId
        /// </summary>
        public string BillableId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        ///     ProjectId
        /// </summary>
        public string ProjectId { get; set; }

        public string ProjectName { get; set; }

        /// <summary>
        ///     InternalNote
        /// </summary>
        public string InternalNote { get; set; }

        /// <summary>
        ///     ProjectStoryId
        /// </summary>
        public string ProjectStoryId { get; set; }

        public string ProjectStoryName { get; set; }

        public long? ProjectStoryNumber { get; set; }


        /// <summary>
        ///     ClientId
        /// </summary>
        public string ClientId { get; set; }

        public string ClientName { get; set; }


        public bool IsQuickbooksConfigured { get; set; }

        /// <summary>
        ///     TicketId
        /// </summary>
        public string TicketId { get; set; }

        public long? TicketNumber { get; set; }


        /// <summary>
        ///     EmployeeTaskId
        /// </summary>
        public string EmployeeTaskId { get; set; }

        public string EmployeeTaskName { get; set; }


        public string SprintId { get; set; }

        public string SprintName { get; set; }


        public decimal? Rate { get; set; }

        public decimal? Quantity { get; set; }

        /// <summary>
        /// Null when either Rate or Quantity is null; otherwise their product, for example 80 × 3 =
        /// 240.
        /// </summary>
        public decimal? Total => Rate * Quantity;

        public decimal? TotalPayments { get; set; }



        public string CreatedById { get; set; }

        public string CreatedByName { get; set; }
        
        public string ProjectEpicId { get; set; }

        public string ProjectEpicName { get; set; }


        /// <summary>
        /// Unlike the edit model's BillableNumber this is not nullable, so an unset value reads as
        /// 0.
        /// </summary>
        public long BillableNumber { get; set; }

        public bool IsRecurring { get; set; }

        public string RecurrenceTypeId { get; set; }

        public string RecurrenceTypeName { get; set; }


        public string QuickbooksInvoiceId { get; set; }

        public string QuickbooksTrxId { get; set; }

        public bool IsInvoiced { get; set; }
        public bool InvoiceSeparately { get; set; }

        /// <summary>
        /// Formats the invoiced count over the total count of related billables, so 2 and 5 give "2
        /// / 5". Null interpolates as an empty string, so two nulls give " / ".
        /// </summary>
        public string InvoicedView => $"{RelatedSowInvoicedBillablesCount} / {RelatedSowBillablesCount}";
        public int? RelatedSowBillablesCount { get; set; }

        public int? RelatedSowInvoicedBillablesCount { get; set; }
    }
}
