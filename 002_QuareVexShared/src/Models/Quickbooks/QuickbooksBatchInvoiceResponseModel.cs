/*
 * Reports whether a batch of QuickBooks invoices succeeded, and lists any error messages.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksBatchInvoiceResponseModel {
    public bool Success { get; set; }
    public List<string> ErrorMessages { get; set; }
    /// <summary>
    /// Joins the messages with ", " (for example ["A", "B"] gives "A, B"), and stays null when no
    /// list is set.
    /// </summary>
    public string ErrorBlob => ErrorMessages == null ? null : string.Join(", ", ErrorMessages);
}
