// Stand-in for the missing platform: tags attached to time series, and the tag mappings of an entity.
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Entities;

public class ScalarTimeSeriesTags
{
    public List<string> Tags { get; set; } = [];
}

public class AttachedScalarTimeSeriesMapping
{
    public string Tag { get; init; }

    public ScalarTimeSeries TimeSeries { get; init; }
}

/// <summary>The tags that an entity gives its own series (attached to the entity, keyed by tag, valued by series id).</summary>
public class ScalarTimeSeriesMappings
{
    public Dictionary<string, Guid> Mappings { get; set; } = [];
}

public static class EntityBaseTagExtensions
{
    public static IEnumerable<AttachedScalarTimeSeriesMapping> GetAttachedScalarTimeSeriesMappings(this EntityBase entity, IEnumerable<EntityBase> entities)
    {
        if (!entity.TryGetAttachedProperty<ScalarTimeSeriesMappings>(out var mappings))
        {
            yield break;
        }

        var timeSeries = entities.OfType<ScalarTimeSeries>().ToDictionary(t => t.Id);
        foreach (var (tag, id) in mappings.Mappings)
        {
            if (timeSeries.TryGetValue(id, out var series))
            {
                yield return new AttachedScalarTimeSeriesMapping { Tag = tag, TimeSeries = series };
            }
        }
    }
}
