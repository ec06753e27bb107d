// Stand-in for Telerik DataSource (not served by any registry): the grid request (paging, sorting, grouping, filters, aggregates).
using System.Text.Json.Serialization;

namespace Telerik.DataSource;

public enum ListSortDirection { Ascending, Descending }

public class DataSourceRequest
{
    public int Page { get; set; } = 1;
    public int PageSize { get; set; }
    public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();
    public IList<IFilterDescriptor> Filters { get; set; } = new List<IFilterDescriptor>();
    public IList<GroupDescriptor> Groups { get; set; } = new List<GroupDescriptor>();
    public IList<AggregateDescriptor> Aggregates { get; set; } = new List<AggregateDescriptor>();
}

public class SortDescriptor
{
    public string Member { get; set; } = "";
    public ListSortDirection SortDirection { get; set; }
}

public class GroupDescriptor : SortDescriptor
{
    [JsonIgnore]
    public Type? MemberType { get; set; }
}

/// <summary>Function is one of Sum, Count, Min, Max, Average.</summary>
public class AggregateDescriptor
{
    public string Member { get; set; } = "";
    public string Function { get; set; } = "";
}
