/*
 * Holds one row of the QuickBooks invoice grid and works out whether that invoice is paid or
 * overdue.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksInvoicesGridViewModel {
    public string TrnId { get; set; }
    public string DocNumber { get; set; }
    public string CustomerName { get; set; }
    public string CustomerId { get; set; }
    public decimal? Amount { get; set; }
    public decimal? Balance { get; set; }
    public DateTime? DueDate { get; set; }
    public string SprintName { get; set; }
    public string InvoiceLink { get; set; }
    /// <summary>
    /// True only when Balance is exactly 0. A null balance gives false, because the lifted
    /// comparison null == 0 is false.
    /// </summary>
    public bool IsPaid => Balance == default(decimal);
    /// <summary>
    /// Compares against local time, not UTC. If DueDate or Balance is null the comparison is false,
    /// so the invoice does not count as overdue. Example: due yesterday with balance 50 gives true,
    /// and balance 0 gives false.
    /// </summary>
    public bool IsOverdue => DueDate < DateTime.Now && Balance > default(decimal);
}
