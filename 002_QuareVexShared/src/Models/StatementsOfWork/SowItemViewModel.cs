/*
 * Displays a line item of a statement of work. Here Total is a stored value, not one computed from
 * quantity and rate.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowItemViewModel
{
    public string Id { get; set; }
    public string SowId { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public bool IsMonthly { get; set; }
    public int? Quantity { get; set; }
    public decimal? Rate { get; set; }
    public decimal? Total { get; set; }
    public int? DisplayOrder { get; set; } = 0;
}
