// Stand-in for Telerik UI for Blazor (not served by any registry): the arguments of a grid's OnRead and OnRowClick.
using Telerik.DataSource;

namespace Telerik.Blazor.Components;

public class GridReadEventArgs
{
    public GridReadEventArgs(DataSourceRequest request) => Request = request;

    public DataSourceRequest Request { get; }
    public IEnumerable<object>? Data { get; set; }
    public int Total { get; set; }
    public IEnumerable<AggregateResult>? AggregateResults { get; set; }
}

public class GridRowClickEventArgs
{
    public GridRowClickEventArgs(object item) => Item = item;

    public object Item { get; }
}
