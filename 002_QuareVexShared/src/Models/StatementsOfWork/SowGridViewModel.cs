/*
 * One row of the statements-of-work grid. Each related record appears as both an id and a display
 * name.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowGridViewModel
{
    public string SowId { get; set; }
    public string ClientId { get; set; }
    public string ClientName { get; set; }
    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    public string SowName { get; set; }
    public string SowNumber { get; set; }
    public DateTime? DateCreatedUtc { get; set; }
    public string CreatedById { get; set; }
    public string CreatedByName { get; set; }
    public string ProductOwnerId { get; set; }
    public string ProductOwnerName { get; set; }
    public string StartingSprintId { get; set; }
    public string StartingSprintName { get; set; }
    public string StatusId { get; set; }
    public string StatusName { get; set; }
    public string TypeId { get; set; }
    public string TypeName { get; set; }
    public int? BillablesInvoiced { get; set; }
    public int? TotalBillables { get; set; }
    /// <summary>
    /// Builds the invoiced column text from the two counts. For example, 3 and 10 give "3 / 10". A
    /// null count becomes an empty string, so if both are null the text is " / ".
    /// </summary>
    public string InvoicedView => $"{BillablesInvoiced} / {TotalBillables}";
}
