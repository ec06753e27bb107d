/*
 * Rebuilds Telerik group trees whose items are raw JsonElements. It replaces each group's Items in
 * place and returns the same list, or null when given null.
 */
using System.Text.Json;
using Telerik.DataSource;

namespace QuareVex.Shared.Helpers
{
    public static class GroupDataHelpers
    {
        public static List<AggregateFunctionsGroup> DeserializeGroups<TGroupItem>(List<AggregateFunctionsGroup> groups)
        {
            if (groups != null)
                for (int i = 0; i < groups.Count; i++)
                {
                    var group = groups[i];
                    // Every item must be a JsonElement or the Cast throws. Groups with subgroups
                    // are deserialized as groups and recursed into, and leaf groups as TGroupItem;
                    // both match property names regardless of case.
                    var items = group.Items.Cast<JsonElement>().ToList();
                    if (group.HasSubgroups)
                    {
                        var subGroupItems = items.Select(x => JsonSerializer.Deserialize<AggregateFunctionsGroup>(x, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }));
                        group.Items = DeserializeGroups<TGroupItem>(subGroupItems.ToList().Cast<AggregateFunctionsGroup>().ToList());
                    }
                    else
                    {
                        var groupItems = items.Select(x => JsonSerializer.Deserialize<TGroupItem>(x, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }));
                        group.Items = groupItems.ToList();
                    }
                }
            return groups;
        }
    }
}
