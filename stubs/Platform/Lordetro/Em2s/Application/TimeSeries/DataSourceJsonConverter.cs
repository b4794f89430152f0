// Stand-in for the missing platform: JSON for data sources, read as the one concrete kind the stand-in has.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.TimeSeries;

/// <summary>Reads a data source declared as <typeparamref name="T"/> as a <see cref="ScalarTimeSeriesDataSource"/>; writes it as its own class.</summary>
public sealed class DataSourceJsonConverter<T> : JsonConverter<T> where T : DataSource
{
    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        (T)(DataSource)JsonSerializer.Deserialize<ScalarTimeSeriesDataSource>(ref reader, options);

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) => JsonSerializer.Serialize(writer, value, value.GetType(), options);
}
