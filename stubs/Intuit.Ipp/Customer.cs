// Stand-in for the QuickBooks SDK Intuit.Ipp (not served by any registry): a QuickBooks customer; the client reads no member of it.
namespace Intuit.Ipp.Data;

public class Customer
{
}
