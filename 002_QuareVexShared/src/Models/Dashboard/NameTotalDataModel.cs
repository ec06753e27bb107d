/*
 * A named integer value in a group, with a separation flag.
 */
namespace QuareVex.Shared.Models.Dashboard;

public class NameTotalDataModel
{
    public string Name { get; set; }
    public int Value { get; set; }
    public string Group { get; set; }
    public bool IsSeparated { get; set; }
}
