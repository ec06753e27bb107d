/*
 * Dropdown option for a sprint, with its date range and status already formatted as text.
 */
namespace QuareVex.Shared.Models.Sprints;

public class SprintEnhancedDropdownModel {
    public string Id { get; set; }
    public string Name { get; set; }
    public string SprintDateRange { get; set; }
    public string SprintStatus { get; set; }
}
