namespace QuareVex.Shared.Entities;

/// <summary>
/// No values are given explicitly, so reordering members changes the underlying integers of
/// existing statuses.
/// </summary>
public enum ProjectPostStatus
{
	// Indicates the project post is open and awaiting further action from the customer
    OpenPendingCustomerResponse,
	// Indicates the project post is open and awaiting further action from the company
    OpenPendingCompanyResponse,
	// Indicates the project post is closed and no further actions should be taken from either the customer or the company
    Closed,
	// A customer's new post: published to the company, which answers next
    Published = OpenPendingCompanyResponse
}
