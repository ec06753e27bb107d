/*
 * A named decimal value in a group, without a separation flag.
 */
namespace QuareVex.Shared.Models.Dashboard;

public class NameTotalDataModelDecimal
{
    public string Name { get; set; }
    public decimal Value { get; set; }
    public string Group { get; set; }
}
