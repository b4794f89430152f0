// Stand-in for the missing platform: JSON of polymorphic objects, read by their "type" property and written with their own type's fields.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.BuildingBlocks.Json;

/// <summary>
/// Reads an object as the type that its "type" property names (or as what the fallback makes of a name that names none)
/// and writes an object with the fields of its runtime type. Without a type lookup it only writes.
/// </summary>
public class JsonTypeConverter<T> : JsonConverter<T> where T : class
{
    private readonly Func<string, Type> typeOf;
    private readonly Func<string, T> fallback;

    public JsonTypeConverter()
    {
    }

    public JsonTypeConverter(Func<string, Type> typeOf, Func<string, T> fallback)
    {
        this.typeOf = typeOf;
        this.fallback = fallback;
    }

    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var element = JsonElement.ParseValue(ref reader);
        var name = element.TryGetProperty("type", out var property) || element.TryGetProperty("Type", out property) ? property.GetString() : null;
        var type = typeOf?.Invoke(name);
        return type == null ? fallback?.Invoke(name) : (T)element.Deserialize(type, options);
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) => JsonSerializer.Serialize(writer, value, value.GetType(), options);
}
