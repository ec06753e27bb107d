// Stand-in for the QuickBooks SDK Intuit.Ipp (not served by any registry): a QuickBooks invoice with the members the client shows.
namespace Intuit.Ipp.Data;

public class Invoice
{
    public string? DocNumber { get; set; }
    public DateTime TxnDate { get; set; }
    public DateTime DueDate { get; set; }
    public decimal TotalAmt { get; set; }
    public decimal Balance { get; set; }
}
