// Stand-in for Telerik DataSource (not served by any registry): the processed result, its groups and aggregates.
using System.Collections;
using System.Text.Json.Serialization;

namespace Telerik.DataSource;

public class DataSourceResult
{
    public IEnumerable<object> Data { get; set; } = [];
    public int Total { get; set; }
    public IEnumerable<AggregateResult> AggregateResults { get; set; } = [];
}

public class AggregateResult
{
    public string Member { get; set; } = "";
    public string AggregateMethodName { get; set; } = "";
    public object? Value { get; set; }
}

public class AggregateFunctionsGroup
{
    public object? Key { get; set; }
    public string Member { get; set; } = "";
    public IEnumerable Items { get; set; } = new List<object>();
    public bool HasSubgroups { get; set; }
    public int ItemCount { get; set; }
    public IEnumerable<AggregateResult> AggregateResults { get; set; } = [];

    [JsonIgnore]
    public IReadOnlyList<AggregateFunctionsGroup> Subgroups => Items.OfType<AggregateFunctionsGroup>().ToList();
}
