/*
 * Wraps a Telerik grid result as the current page of rows, any grouped data, and the total item
 * count across all pages.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Generic;

public class TelerikDataEnvelope<T>
{
    public List<AggregateFunctionsGroup> GroupedData { get; set; }
    public List<T> CurrentPageData { get; set; }
    public int TotalItemCount { get; set; }
}
