/*
 * Holds the few environment columns shown in a grid row.
 */
namespace QuareVex.Shared.Models.Environments;

public class EnvironmentGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public int CompareOrder { get; set; }
}
