// Stand-in for the missing platform: reads any JSON value into an object and writes it back as it came.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.BuildingBlocks.Json;

public class JsonObjectConverter : JsonConverter<object>
{
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => JsonElement.ParseValue(ref reader);

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        if (value is JsonElement element)
        {
            element.WriteTo(writer);
        }
        else
        {
            JsonSerializer.Serialize(writer, value, value?.GetType() ?? typeof(object), options);
        }
    }
}
