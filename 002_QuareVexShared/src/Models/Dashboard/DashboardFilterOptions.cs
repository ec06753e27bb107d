/*
 * Offers dashboard time-range choices, valued 0 to 3 by position, with Display names as labels.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Dashboard;

public enum DashboardFilterOptions
{
    [Display(Name = "This Year")] ThisYear,
    [Display(Name = "Last Year")] LastYear,
    [Display(Name = "This Sprint")] ThisSprint,
    [Display(Name = "Last Sprint")] LastSprint,
}
