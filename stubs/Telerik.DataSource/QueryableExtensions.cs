// Stand-in for Telerik DataSource (not served by any registry): applies a DataSourceRequest (filter, sort, page, group, aggregates) in memory.
using System.Collections;
using System.Globalization;
using Telerik.DataSource.Extensions.ExpressionBuilder;

namespace Telerik.DataSource.Extensions;

public static class QueryableExtensions
{
    /// <summary>Total counts the filtered rows before paging; grouped results page the rows first, then group them.</summary>
    public static DataSourceResult ToDataSourceResult(this IEnumerable source, DataSourceRequest request)
    {
        var rows = source.Cast<object>().Where(x => request.Filters.All(f => Matches(x, f))).ToList();
        IEnumerable<object> page = Sort(rows, request.Groups.Concat(request.Sorts));
        if (request.PageSize > 0)
            page = page.Skip((Math.Max(request.Page, 1) - 1) * request.PageSize).Take(request.PageSize);
        return new DataSourceResult
        {
            Data = Group(page, request, 0),
            Total = rows.Count,
            AggregateResults = request.Aggregates.Select(a => Aggregate(rows, a)).ToList()
        };
    }

    public static Task<DataSourceResult> ToDataSourceResultAsync(this IEnumerable source, DataSourceRequest request)
        => Task.FromResult(source.ToDataSourceResult(request));

    private static bool Matches(object item, IFilterDescriptor filter) => filter switch
    {
        CompositeFilterDescriptor c when c.FilterDescriptors.Count == 0 => true,
        CompositeFilterDescriptor c => c.LogicalOperator == FilterCompositionLogicalOperator.And
            ? c.FilterDescriptors.All(f => Matches(item, f))
            : c.FilterDescriptors.Any(f => Matches(item, f)),
        FilterDescriptor f => Matches(item, f),
        _ => true
    };

    private static bool Matches(object item, FilterDescriptor filter)
    {
        const StringComparison ic = StringComparison.OrdinalIgnoreCase;
        var (value, type) = MemberAccess.Get(item, filter.Member);
        var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        var search = (string?)MemberAccess.ConvertTo(filter.Value, typeof(string)) ?? "";
        switch (filter.Operator)
        {
            case FilterOperator.IsNull: return value == null;
            case FilterOperator.IsNotNull: return value != null;
            case FilterOperator.IsEmpty: return value as string == "";
            case FilterOperator.IsNotEmpty: return value as string != "";
            case FilterOperator.StartsWith: return text.StartsWith(search, ic);
            case FilterOperator.EndsWith: return text.EndsWith(search, ic);
            case FilterOperator.Contains: return text.Contains(search, ic);
            case FilterOperator.DoesNotContain: return !text.Contains(search, ic);
        }
        var target = MemberAccess.ConvertTo(filter.Value, type);
        var cmp = value is string s && target is string t ? string.Compare(s, t, ic) : Comparer<object?>.Default.Compare(value, target);
        var both = value != null && target != null;
        return filter.Operator switch
        {
            FilterOperator.IsEqualTo => cmp == 0,
            FilterOperator.IsNotEqualTo => cmp != 0,
            FilterOperator.IsLessThan => both && cmp < 0,
            FilterOperator.IsLessThanOrEqualTo => both && cmp <= 0,
            FilterOperator.IsGreaterThan => both && cmp > 0,
            _ => both && cmp >= 0
        };
    }

    private static IEnumerable<object> Sort(IEnumerable<object> rows, IEnumerable<SortDescriptor> sorts)
    {
        IOrderedEnumerable<object>? ordered = null;
        foreach (var sort in sorts)
        {
            Func<object, object?> key = x => MemberAccess.Get(x, sort.Member).Value;
            var descending = sort.SortDirection == ListSortDirection.Descending;
            ordered = ordered == null
                ? descending ? rows.OrderByDescending(key) : rows.OrderBy(key)
                : descending ? ordered.ThenByDescending(key) : ordered.ThenBy(key);
        }
        return ordered ?? rows;
    }

    private static List<object> Group(IEnumerable<object> rows, DataSourceRequest request, int level) =>
        level == request.Groups.Count
            ? rows.ToList()
            : rows.GroupBy(x => MemberAccess.Get(x, request.Groups[level].Member).Value).Select(g => (object)new AggregateFunctionsGroup
            {
                Key = g.Key,
                Member = request.Groups[level].Member,
                HasSubgroups = level + 1 < request.Groups.Count,
                ItemCount = g.Count(),
                Items = Group(g, request, level + 1),
                AggregateResults = request.Aggregates.Select(a => Aggregate(g.ToList(), a)).ToList()
            }).ToList();

    private static AggregateResult Aggregate(List<object> rows, AggregateDescriptor aggregate)
    {
        var type = rows.Count > 0 ? MemberAccess.Get(rows[0], aggregate.Member).Type : typeof(object);
        var values = rows.Select(x => MemberAccess.Get(x, aggregate.Member).Value).Where(v => v != null).ToList();
        var numbers = values.Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
        return new AggregateResult
        {
            Member = aggregate.Member,
            AggregateMethodName = aggregate.Function,
            Value = aggregate.Function switch
            {
                "Count" => rows.Count,
                "Min" => values.Min(),
                "Max" => values.Max(),
                "Sum" => Convert.ChangeType(numbers.Sum(), Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture),
                "Average" => values.Count == 0 ? null : numbers.Average(),
                _ => null
            }
        };
    }
}
