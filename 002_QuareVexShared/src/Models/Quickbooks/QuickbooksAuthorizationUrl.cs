/*
 * Wraps the QuickBooks authorization URL in a single-property object.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksAuthorizationUrl {
    public string AuthorizationUrl { get; set; }
}
