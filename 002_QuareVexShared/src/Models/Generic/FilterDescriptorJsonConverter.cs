/*
 * Lets Newtonsoft.Json read and write Telerik filters declared as IFilterDescriptor. Reading
 * decides from the JSON which concrete descriptor to build, and writing hands a concrete
 * descriptor back to the serializer.
 */
using Newtonsoft.Json.Linq;
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Generic;

public class FilterDescriptorJsonConverter : Newtonsoft.Json.JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        // Matches the interface type exactly, so members declared as a concrete descriptor bypass
        // this converter and the Serialize calls below do not come back into it.
        return objectType == typeof(IFilterDescriptor);
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object? existingValue,
        Newtonsoft.Json.JsonSerializer serializer)
    {
        var item = JObject.Load(reader);
        // Only composite filters carry "logicalOperator", and ContainsKey matches
        // case-sensitively, so any object without that exact key is read as a single
        // FilterDescriptor.
        if (item.ContainsKey("logicalOperator"))
        {
            return item.ToObject<CompositeFilterDescriptor>(serializer);
        }

        return item.ToObject<FilterDescriptor>(serializer);
    }

    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        if (value is CompositeFilterDescriptor descriptor)
        {
            serializer.Serialize(writer, descriptor);
        }
        else if (value is FilterDescriptor filterDescriptor)
        {
            serializer.Serialize(writer, filterDescriptor);
        }
    }
}
