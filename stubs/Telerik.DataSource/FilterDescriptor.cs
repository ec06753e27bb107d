// Stand-in for Telerik DataSource (not served by any registry): filter descriptors and their System.Text.Json form.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telerik.DataSource;

/// <summary>
/// Unlike Telerik's FilterOperator, which also has IsNullOrEmpty and IsNotNullOrEmpty, this stub
/// defines neither, so filters using them cannot be expressed here.
/// </summary>
public enum FilterOperator
{
    IsEqualTo, IsNotEqualTo, IsLessThan, IsLessThanOrEqualTo, IsGreaterThan, IsGreaterThanOrEqualTo,
    StartsWith, EndsWith, Contains, DoesNotContain, IsNull, IsNotNull, IsEmpty, IsNotEmpty
}

public enum FilterCompositionLogicalOperator { And, Or }

[JsonConverter(typeof(FilterDescriptorConverter))]
public interface IFilterDescriptor { }

public class FilterDescriptor : IFilterDescriptor
{
    public string Member { get; set; } = "";
    public FilterOperator Operator { get; set; }
    public object? Value { get; set; }
}

public class CompositeFilterDescriptor : IFilterDescriptor
{
    public FilterCompositionLogicalOperator LogicalOperator { get; set; }
    public IList<IFilterDescriptor> FilterDescriptors { get; set; } = new List<IFilterDescriptor>();
}

/// <summary>Writes the runtime descriptor; reads a composite when the object has logicalOperator.</summary>
public class FilterDescriptorConverter : JsonConverter<IFilterDescriptor>
{
    public override IFilterDescriptor? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var doc = JsonDocument.ParseValue(ref reader);
        var composite = doc.RootElement.EnumerateObject().Any(p => p.Name.Equals("logicalOperator", StringComparison.OrdinalIgnoreCase));
        return (IFilterDescriptor?)doc.RootElement.Deserialize(composite ? typeof(CompositeFilterDescriptor) : typeof(FilterDescriptor), options);
    }

    public override void Write(Utf8JsonWriter writer, IFilterDescriptor value, JsonSerializerOptions options)
        => JsonSerializer.Serialize(writer, value, value.GetType(), options);
}
