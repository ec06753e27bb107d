/*
 * Holds one row of the QuickBooks customer grid: contact details, location and open balance.
 */
using QuareVex.Shared.Extensions;

namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksCustomerGridViewModel {
    public string Id { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string PostalCode { get; set; }
    /// <summary>
    /// Nullable, so a customer with no balance value shows as empty instead of zero.
    /// </summary>
    public decimal? Balance { get; set; }
}
