/*
 * Per-employee sprint figures for stories and hours, assigned and completed; all four counts start
 * at 0.
 */
namespace QuareVex.Shared.Models.EmployeeResources;

public class EmployeeSprintStatsModel
{
	public decimal StoriesAssigned { get; set; } = 0;

	public decimal StoriesCompleted { get; set; } = 0;

	public decimal HoursAssigned { get; set; } = 0;

	public decimal HoursCompleted { get; set; } = 0;

	public decimal CostPerSprint { get; set; }
}
