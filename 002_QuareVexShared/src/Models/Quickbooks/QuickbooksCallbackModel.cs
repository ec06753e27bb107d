/*
 * Holds the code and realm id returned to the QuickBooks callback.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksCallbackModel {
    public string Code { get; set; }
    public string RealmId { get; set; }
}
