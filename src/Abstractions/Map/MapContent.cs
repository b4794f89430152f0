using System.Text.Json.Serialization;
using Lordetro.Em2s.Application.BuildingBlocks.Json;
using Lordetro.Em2s.Configuration.Abstractions.Entities;
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Map;

/// <summary>
/// Gives the content of a map for a query.
/// </summary>
public interface IMapContentProvider
{
    Task<MapContent> GetAsync(MapContentQuery query, CancellationToken cancellationToken = default);
}

/// <summary>
/// Where a map's content comes from; <see cref="Type"/> names the kind of source (a source of an unknown kind is read as this base).
/// </summary>
public class MapContentSourceBase
{
    public string Type { get; init; }
}

public class MapContentQueryContext
{
    public string HierarchyName { get; init; }

    public Guid HierarchyNodeId { get; init; }

    public DateTime Time { get; init; }
}

public class MapContentQueryFilter
{
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public List<string> LayerIds { get; init; } = [];
}

public class MapContentQuery
{
    public MapContentSourceBase Source { get; init; }

    public MapContentQueryContext Context { get; init; }

    public MapContentQueryFilter Filter { get; init; } = new();
}

/// <summary>
/// The converter sits on the base type, so the layer collections typed as MapLayerBase are written
/// and read through it.
/// </summary>
[JsonConverter(typeof(JsonTypeConverter<MapLayerBase>))]
public abstract class MapLayerBase
{
    public string Id { get; init; }

    public string Name { get; init; }
}

public class MapWmsLayer : MapLayerBase
{
    public string Layer { get; init; }

    public string Url { get; init; }
}

public class MapClusteringOptions
{
    /// <summary>
    /// A null configuration gives Radius 0 and DisableClusteringAtZoom 0.
    /// </summary>
    public MapClusteringOptions(MapClusteringConfiguration configuration)
    {
        Radius = configuration?.Radius ?? 0;
        DisableClusteringAtZoom = configuration?.DisableClusteringAtZoom ?? 0;
    }

    public int Radius { get; }

    public int DisableClusteringAtZoom { get; }
}

public class GeoLocation
{
    /// <summary>
    /// The location must not be null; its coordinates are copied once and never follow later
    /// changes.
    /// </summary>
    public GeoLocation(Location location)
    {
        Latitude = location.Latitude;
        Longitude = location.Longitude;
    }

    public double Latitude { get; }

    public double Longitude { get; }
}

[JsonConverter(typeof(JsonTypeConverter<MapMarkerBase>))]
public abstract class MapMarkerBase
{
    public Guid Id { get; init; }

    public string Name { get; init; }

    public GeoLocation Location { get; init; }

    public string MarkerType { get; init; }

    /// <summary>
    /// Color is the only marker property with a public setter, so it can still be changed after the
    /// marker is built.
    /// </summary>
    public string Color { get; set; }

    public string IconCssClass { get; init; }
}

public class MapMarkerLayer : MapLayerBase
{
    public bool EnableClustering { get; init; }

    public MapClusteringOptions ClusteringOptions { get; init; }

    /// <summary>
    /// Markers has no setter; fill the collection that is already there rather than replacing it.
    /// </summary>
    public ICollection<MapMarkerBase> Markers { get; } = [];
}

public class MapContent
{
    public ICollection<MapLayerBase> Layers { get; } = [];
}
