/*
 * Binds the form for one billable line item of a statement of work. Its total is computed from
 * quantity and rate.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowItemEditModel
{
    public string Id { get; set; }
    public string SowId { get; set; }
    [Required(ErrorMessage = "Title is required")]
    public string Title { get; set; }
    public string Description { get; set; }
    public bool IsMonthly { get; set; }

    [Required(ErrorMessage = "Required")]
    public int? Quantity { get; set; }

    [Required(ErrorMessage = "Required")]
    public decimal? Rate { get; set; }

    /// <summary>
    /// Nullable multiplication gives null when either Quantity or Rate is null. Otherwise the int
    /// is widened to decimal, so 3 * 150.00 gives 450.00.
    /// </summary>
    public decimal? Total => Quantity * Rate;

    public bool IsActive { get; set; }

    /// <summary>
    /// Starts at 0, so the Required check passes unless the value is cleared.
    /// </summary>
    [Required(ErrorMessage = "Required")]
    public int? DisplayOrder { get; set; } = 0;
}
