/*
 * Checks the round trip that grid requests and results make between client and server with
 * Telerik's DataSource types. A request is written with System.Text.Json and read with Newtonsoft
 * plus FilterDescriptorJsonConverter, which must rebuild nested composite filters. A result goes
 * out as a TelerikDataEnvelope, flat or grouped, and ToTelerikDataClientResult puts it back into
 * GridReadEventArgs. The five rows and the sort by Name make every page and group predictable.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using Xunit;

namespace QuareVex.Tests;

public class TelerikTests
{
    /// <summary>
    /// The item type for every grid call here; its property names are the members that filters,
    /// sorts and groups refer to.
    /// </summary>
    public class Row
    {
        public string Name { get; set; }
        public string Team { get; set; }
        public int Age { get; set; }
    }

    /// <summary>
    /// Team A holds Ann, Cid and Eve. The ages are all distinct, so grouping by Age gives one row
    /// per subgroup.
    /// </summary>
    private static readonly List<Row> Rows =
    [
        new() { Name = "Ann", Team = "A", Age = 30 },
        new() { Name = "Bob", Team = "B", Age = 40 },
        new() { Name = "Cid", Team = "A", Age = 50 },
        new() { Name = "Dee", Team = "B", Age = 20 },
        new() { Name = "Eve", Team = "A", Age = 60 },
    ];

    /// <summary>
    /// Always page 1 sorted by Name, so page size 2 gives Ann and Bob. Each named member adds a
    /// group level, in the order given.
    /// </summary>
    private static DataSourceRequest Request(int pageSize, params string[] groups) => new()
    {
        Page = 1,
        PageSize = pageSize,
        Sorts = [new SortDescriptor { Member = nameof(Row.Name) }],
        Groups = groups.Select(g => new GroupDescriptor { Member = g }).ToList()
    };

    // Client posts with System.Text.Json web defaults; the envelope comes back the same way.
    private static T RoundTrip<T>(T value)
        => System.Text.Json.JsonSerializer.Deserialize<T>(System.Text.Json.JsonSerializer.Serialize(value, JsonSerializerOptions.Web), JsonSerializerOptions.Web);

    [Fact]
    public void FilterDescriptorJsonConverter_ReadsNestedCompositeAndSingleFilters()
    {
        var request = Request(10);
        request.Filters.Add(new CompositeFilterDescriptor
        {
            LogicalOperator = FilterCompositionLogicalOperator.Or,
            FilterDescriptors =
            [
                new FilterDescriptor { Member = "Name", Operator = FilterOperator.Contains, Value = "an" },
                new CompositeFilterDescriptor
                {
                    LogicalOperator = FilterCompositionLogicalOperator.And,
                    FilterDescriptors = [new FilterDescriptor { Member = "Age", Operator = FilterOperator.IsGreaterThan, Value = 45 }]
                }
            ]
        });
        request.Filters.Add(new FilterDescriptor { Member = "Team", Operator = FilterOperator.IsEqualTo, Value = "A" });

        var json = System.Text.Json.JsonSerializer.Serialize(request, JsonSerializerOptions.Web);
        // Each filter entry must come back as the right composite or single type; the asserts
        // check the type at every level.
        var read = JsonConvert.DeserializeObject<DataSourceRequest>(json, new FilterDescriptorJsonConverter());

        Assert.Equal(2, read.Filters.Count);
        var outer = Assert.IsType<CompositeFilterDescriptor>(read.Filters[0]);
        Assert.Equal(FilterCompositionLogicalOperator.Or, outer.LogicalOperator);
        var name = Assert.IsType<FilterDescriptor>(outer.FilterDescriptors[0]);
        // Value is compared through ToString, so the check does not depend on the type the reader
        // gives it.
        Assert.Equal(("Name", FilterOperator.Contains, "an"), (name.Member, name.Operator, name.Value?.ToString()));
        var inner = Assert.IsType<CompositeFilterDescriptor>(outer.FilterDescriptors[1]);
        Assert.Equal(FilterCompositionLogicalOperator.And, inner.LogicalOperator);
        Assert.Equal("Age", Assert.IsType<FilterDescriptor>(Assert.Single(inner.FilterDescriptors)).Member);
        Assert.Equal("Team", Assert.IsType<FilterDescriptor>(read.Filters[1]).Member);
        // The request read back filters the same rows: (Name contains "an" or Age > 45) and Team A.
        Assert.Equal(["Ann", "Cid", "Eve"], Rows.ToDataSourceResult(read).Data.Cast<Row>().Select(r => r.Name));

        // Written back the way the server does (camelCase), the composite shape survives again.
        var settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver(), Converters = { new FilterDescriptorJsonConverter() } };
        // Serialized with camelCase names and then read with the same settings.
        var again = JsonConvert.DeserializeObject<DataSourceRequest>(JsonConvert.SerializeObject(read, settings), settings);
        Assert.IsType<CompositeFilterDescriptor>(Assert.IsType<CompositeFilterDescriptor>(again.Filters[0]).FilterDescriptors[1]);
    }

    [Fact]
    public void ToTelerikDataServerResult_UngroupedGivesPageAndTotal()
    {
        var request = Request(2);
        // The envelope keeps the sorted first page in CurrentPageData and the count of all 5 rows
        // in TotalItemCount.
        var envelope = Rows.ToDataSourceResult(request).ToTelerikDataServerResult<Row>(request);

        Assert.Null(envelope.GroupedData);
        Assert.Equal(["Ann", "Bob"], envelope.CurrentPageData.Select(r => r.Name));
        Assert.Equal(5, envelope.TotalItemCount);
    }

    [Fact]
    public void ToTelerikDataServerResult_GroupedGivesGroups()
    {
        // With a group the envelope fills GroupedData and leaves CurrentPageData null; the keys A
        // and B are the two teams.
        var request = Request(10, nameof(Row.Team));
        var envelope = Rows.ToDataSourceResult(request).ToTelerikDataServerResult<Row>(request);

        Assert.Null(envelope.CurrentPageData);
        Assert.Equal(["A", "B"], envelope.GroupedData.Select(g => g.Key));
        Assert.Equal(5, envelope.TotalItemCount);
    }

    [Fact]
    public void ToTelerikDataClientResult_UngroupedFillsArgsAfterJson()
    {
        var request = Request(3);
        var envelope = RoundTrip(Rows.ToDataSourceResult(request).ToTelerikDataServerResult<Row>(request));
        var args = new GridReadEventArgs(request);

        envelope.ToTelerikDataClientResult(args);

        // After the JSON trip the first page of 3 by Name is Ann, Bob and Cid, and the total is
        // still 5.
        Assert.Equal(["Ann", "Bob", "Cid"], args.Data.Cast<Row>().Select(r => r.Name));
        Assert.Equal(5, args.Total);
    }

    [Fact]
    public void ToTelerikDataClientResult_GroupedTurnsNestedJsonBackIntoRows()
    {
        // Two levels, Team then Age. Team A's ages 30, 50 and 60 make three subgroups of one row
        // each, the first being Ann at 30.
        var request = Request(10, nameof(Row.Team), nameof(Row.Age));
        var envelope = RoundTrip(Rows.ToDataSourceResult(request).ToTelerikDataServerResult<Row>(request));
        var args = new GridReadEventArgs(request);

        envelope.ToTelerikDataClientResult(args);

        // Groups come back as AggregateFunctionsGroup, and their leaves must be Row objects again
        // for the casts below to work.
        var groups = args.Data.Cast<AggregateFunctionsGroup>().ToList();
        Assert.Equal(2, groups.Count);
        Assert.True(groups[0].HasSubgroups);
        var ages = groups[0].Items.Cast<AggregateFunctionsGroup>().ToList();
        Assert.Equal(3, ages.Count);
        var leaf = Assert.IsType<Row>(Assert.Single(ages[0].Items.Cast<object>()));
        Assert.Equal(("Ann", 30), (leaf.Name, leaf.Age));
        Assert.Equal(5, args.Total);
    }

    [Fact]
    public void ToTelerikDataClientResult_NullEnvelopeLeavesArgs()
    {
        var args = new GridReadEventArgs(Request(10));
        // A null envelope returns null and writes nothing into args.
        Assert.Null(((TelerikDataEnvelope<Row>)null).ToTelerikDataClientResult(args));
        Assert.Null(args.Data);
    }

    [Fact]
    public void DeserializeGroups_NullStaysNull()
        => Assert.Null(GroupDataHelpers.DeserializeGroups<Row>(null));
}
