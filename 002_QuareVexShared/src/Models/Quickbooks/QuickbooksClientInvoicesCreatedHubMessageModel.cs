/*
 * Message body for a hub notification reporting a client invoice's total and number.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksClientInvoicesCreatedHubMessageModel {
    public string ClientName { get; set; }
    public decimal? InvoiceTotal { get; set; }
    public string InvoiceNumber { get; set; }
}
