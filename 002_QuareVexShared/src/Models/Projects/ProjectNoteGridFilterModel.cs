/*
 * Filters a project's note grid by text and activity, with an optional Telerik DataSourceRequest
 * for paging and sorting.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Projects;

public class ProjectNoteGridFilterModel
{
    public string? SearchText { get; set; }

    public bool ShowInactive { get; set; }

    public string? ProjectId { get; set; }

    public DataSourceRequest? DataSourceRequest { get; set; }
}
