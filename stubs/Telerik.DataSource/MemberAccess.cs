// Stand-in for Telerik DataSource (not served by any registry): reading member paths and converting filter values by reflection.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace Telerik.DataSource.Extensions.ExpressionBuilder;

internal static class MemberAccess
{
    /// <summary>Follows a dotted path such as "Client.Name"; a null on the way gives null. Type is the last member's declared type.</summary>
    public static (object? Value, Type Type) Get(object? item, string path)
    {
        var type = item?.GetType() ?? typeof(object);
        foreach (var name in path.Split('.'))
        {
            var lookup = item?.GetType() ?? type;
            var prop = lookup.GetProperty(name) ?? lookup.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new ArgumentException($"{lookup.Name} has no member {name}.");
            type = prop.PropertyType;
            item = item == null ? null : prop.GetValue(item);
        }
        return (item, type);
    }

    /// <summary>Brings a filter value (also a JsonElement or text after a JSON round trip) to the member's type.</summary>
    public static object? ConvertTo(object? value, Type type)
    {
        if (value is JsonElement json)
            value = json.ValueKind switch
            {
                JsonValueKind.Null or JsonValueKind.Undefined => null,
                JsonValueKind.String => json.GetString(),
                _ => json.GetRawText()
            };
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (value == null || target.IsInstanceOfType(value))
            return value;
        var text = Convert.ToString(value, CultureInfo.InvariantCulture)!;
        if (target == typeof(DateTime))
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);
    }
}
