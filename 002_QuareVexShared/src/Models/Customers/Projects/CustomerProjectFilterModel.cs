/*
 * Criteria for searching projects by text, optionally including inactive ones.
 */
namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectFilterModel
{
    public string SearchText { get; set; }

    public bool ShowInactive { get; set; }
}
