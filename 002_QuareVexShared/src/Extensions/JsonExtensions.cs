/*
 * Deserializes a JsonElement's raw JSON text into T but returns it as object, so callers must cast
 * the result.
 */
using System.Text.Json;

namespace QuareVex.Shared.Extensions
{
    public static class JsonExtensions
    {
        public static object? Deserialize<T>(this JsonElement element, JsonSerializerOptions? options = null)
        {
            return JsonSerializer.Deserialize(element.GetRawText(), typeof(T), options);
        }
    }
}
