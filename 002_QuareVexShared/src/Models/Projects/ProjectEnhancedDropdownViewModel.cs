/*
 * Small item for a project picker, showing the project's name alongside its client's name.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectEnhancedDropdownViewModel
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? ClientName { get; set; }
}
