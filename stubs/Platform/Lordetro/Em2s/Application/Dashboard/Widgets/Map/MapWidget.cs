// Stand-in for the missing platform: the configuration of a map widget and of its layers.
using System.Globalization;
using System.Text.Json.Serialization;
using Lordetro.Em2s.Application.BuildingBlocks.Json;

namespace Lordetro.Em2s.Application.Dashboard.Widgets.Map;

public class MapWidgetLayerBuilderRegistration
{
    public string LayerTypeId { get; init; }

    public Type Builder { get; init; }
}

/// <summary>Read from JSON as the configuration class of its type; one of another type keeps only its type.</summary>
[JsonConverter(typeof(MapWidgetLayerConfigurationConverter))]
public class MapWidgetLayerConfigurationBase
{
    public string Id { get; set; }

    public virtual string Type { get; init; }
}

public class MapWidgetLayerConfigurationConverter() : JsonTypeConverter<MapWidgetLayerConfigurationBase>(
    type => type switch { "Wms" => typeof(MapWidgetWmsLayerConfiguration), "Marker" => typeof(MapWidgetMarkerLayerConfiguration), _ => null },
    type => new MapWidgetLayerConfigurationBase { Type = type });

public class MapWidgetWmsLayerConfiguration : MapWidgetLayerConfigurationBase
{
    public override string Type => "Wms";

    public string Layer { get; set; }

    public string Name { get; set; }

    public string Url { get; set; }
}

public class MapClusteringConfiguration
{
    public int Radius { get; set; } = 80;

    public int DisableClusteringAtZoom { get; set; }
}

/// <summary>Colours by value: the colour of the last step whose lower bound is at or below the value.</summary>
public class ColorScale
{
    public List<ColorScaleStep> Steps { get; set; } = [];

    public string GetColor(double value) => Steps.OrderBy(s => s.From).LastOrDefault(s => s.From <= value)?.Color ?? Steps.OrderBy(s => s.From).FirstOrDefault()?.Color;
}

public class ColorScaleStep
{
    public double From { get; set; }

    public string Color { get; set; }

    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"{From}: {Color}");
}

public class MapWidgetMarkerLayerConfiguration : MapWidgetLayerConfigurationBase
{
    public override string Type => "Marker";

    public string EntityType { get; set; }

    public string Name { get; set; }

    public bool EnableClustering { get; set; }

    public MapClusteringConfiguration ClusteringOptions { get; set; }

    public ColorScale ColorScale { get; set; }

    public string ColorForTimeSeriesNotFound { get; set; }

    public string ColorForNoneOrMissingSample { get; set; }

    public string DashboardTag { get; set; }

    public string TimeSeriesTag { get; set; }
}

public class MapWidgetConfiguration
{
    public List<MapWidgetLayerConfigurationBase> LayersConfiguration { get; set; } = [];
}
