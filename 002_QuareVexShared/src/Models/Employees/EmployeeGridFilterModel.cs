using Telerik.DataSource;

namespace QuareVex.Shared.Models.Employees;

/// <summary>
/// Grid query: free-text search, the inactive toggle and Telerik paging, sorting and filtering.
/// </summary>
public class EmployeeGridFilterModel
{
	public string SearchText { get; set; }

	public bool ShowInactive { get; set; }

	public DataSourceRequest DataSourceRequest { get; set; }
}
