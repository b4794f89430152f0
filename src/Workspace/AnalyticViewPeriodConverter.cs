/*
 * Lets JSON carry polymorphic AnalyticViewPeriod values. Reading buffers the whole value,
 * dispatches on its numeric type property and deserializes again into the matching subclass.
 * Writing serializes the runtime subclass.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewPeriodConverter : JsonConverter<AnalyticViewPeriod>
    {
        public override AnalyticViewPeriod Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var jsonElement = JsonSerializer.Deserialize<JsonElement>(ref reader, options);
            // Null or any other non-object JSON value deserializes to a null period instead of
            // failing.
            if (jsonElement.ValueKind != JsonValueKind.Object)
                return null;
            // Only the exact spellings "type" and "Type" are accepted; any other spelling throws
            // JsonException.
            if (!jsonElement.TryGetProperty("type", out var property) && !jsonElement.TryGetProperty("Type", out property))
                throw new JsonException("Missing type property");

            // GetInt32 requires a numeric value, so a type given as a string fails here. An
            // unknown number, such as 99, throws NotSupportedException.
            Type type =
                (AnalyticViewPeriodType)property.GetInt32() switch
                {
                    AnalyticViewPeriodType.Relative => typeof(AnalyticViewRelativePeriod),
                    AnalyticViewPeriodType.Static => typeof(AnalyticViewStaticPeriod),
                    AnalyticViewPeriodType.DetailedObserved or AnalyticViewPeriodType.DetailedForecast => typeof(AnalyticViewDetailedPeriod),
                    _ => throw new NotSupportedException()
                };

            // The buffered element is turned back into text and deserialized as the chosen type
            // with the same options.
            return (AnalyticViewPeriod)JsonSerializer.Deserialize(jsonElement.ToString(), type, options);
        }

        public override void Write(Utf8JsonWriter writer, AnalyticViewPeriod value, JsonSerializerOptions options)
        {
            // Serializing as object uses the runtime type, so subclass properties such as Start
            // and End are written.
            JsonSerializer.Serialize<object>(writer, value, options);
        }
    }
}
