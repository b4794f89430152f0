/*
 * Builds a map layer with one marker per entity of a configured type found under a hierarchy node.
 * BuildAsync first runs CheckParameters, which validates the configuration and resolves the node
 * and type metadata through out parameters. It then collects the matching entities and loads the
 * node's dashboards, indexing them by normalized tag and then by hierarchy node id. Each entity
 * becomes a marker through CreateMarkerAsync, which links a dashboard and uses RetrieveTimeSeries
 * to colour the marker from a time series sample taken at the context time.
 */
using System.Drawing;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Widgets;
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using Lordetro.Em2s.Application.Entities;
using Lordetro.Em2s.Application.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Lordetro.Em2s.Application.Web.API.Dashboard;
using Lordetro.Em2s.Configuration.Abstractions.Entities;
using Lordetro.Em2s.Configuration.Services;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

internal class MapWidgetMarkerLayerBuilder : IMapWidgetLayerBuilder
{
    private readonly IDashboardService dashboardService;
    private readonly IHierarchyService hierarchyService;
    private readonly IModelMetadata modelMetadata;
    private readonly IEntitiesIconCssClassContainer entitiesIconCssClassContainer;
    private readonly ILogger<MapWidgetMarkerLayerBuilder> logger;

    public MapWidgetMarkerLayerBuilder(
        IDashboardService dashboardService,
        IHierarchyService hierarchyService,
        IModelMetadata modelMetadata,
        IEntitiesIconCssClassContainer entitiesIconCssClassContainer,
        ILogger<MapWidgetMarkerLayerBuilder> logger)
    {
        this.dashboardService = dashboardService;
        this.hierarchyService = hierarchyService;
        this.modelMetadata = modelMetadata;
        this.entitiesIconCssClassContainer = entitiesIconCssClassContainer;
        this.logger = logger;
    }

    /// <summary>
    /// If the node has no entities of the type, the layer is returned with no markers and no
    /// dashboard query is made.
    /// </summary>
    public async Task<MapLayerBase> BuildAsync(
        MapContentQueryContext context,
        MapWidgetLayerConfigurationBase config,
        CancellationToken cancellationToken = default)
    {
        CheckParameters(context, config, out MapWidgetMarkerLayerConfiguration markerLayerConfiguration,
            out HierarchyNodeView node, out TypeMetadataBase type);

        // The layer id is the configured entity type name, and clustering options are only built
        // when clustering is enabled.
        var layer = new MapMarkerLayer
        {
            Id = markerLayerConfiguration.EntityType,
            Name = markerLayerConfiguration.Name,
            EnableClustering = markerLayerConfiguration.EnableClustering,
            ClusteringOptions = markerLayerConfiguration.EnableClustering
                ? new MapClusteringOptions(markerLayerConfiguration.ClusteringOptions)
                : null
        };

        var entities = node.SelectEntities(type.ClrType).ToArray();
        if (entities.Length == 0)
        {
            logger.LogDebug("No entity of type {FullName} found", type.ClrType.FullName);
            return layer;
        }

        var dashboards = await dashboardService.GetAsync(new DashboardQuery
        {
            HierarchyNodeId = context.HierarchyNodeId,
        }, cancellationToken);

        // Dashboards with blank tags are dropped, and tags are trimmed and lowercased. Within a
        // tag, the first dashboard per hierarchy node wins. For example, dashboard A with tag "
        // Pump " on node N1, followed by dashboard B with tag "pump" on N1, yields {"pump": {N1:
        // A}}.
        var mapDashboards = dashboards
            .SelectMany(d => d.Tags.Select(tag => (tag, d)))
            .Where(tuple => !string.IsNullOrWhiteSpace(tuple.tag))
            .GroupBy(tuple => tuple.tag.Trim().ToLower())
            .ToDictionary(gtuple => gtuple.Key,
                gtuple => gtuple.GroupBy(tuple => tuple.d.HierarchyNodeId)
                    .ToDictionary(sgtuple => sgtuple.Key,
                        sgtuple => sgtuple.First().d));

        foreach (var entity in entities)
        {
            // Cancellation is checked before each entity, so a cancelled build throws instead of
            // returning a partial layer.
            cancellationToken.ThrowIfCancellationRequested();

            MapMarkerBase? marker = await CreateMarkerAsync(entity, markerLayerConfiguration, type, node,
                mapDashboards, context.Time);
            // A null marker means the entity has no location, and it is skipped.
            if (marker != null)
            {
                layer.Markers.Add(marker);
            }
        }

        return layer;
    }

    /// <summary>
    /// Throws ArgumentException when the config is not a marker configuration, or when the
    /// hierarchy, the node or the type is not found. It also throws when the type is not
    /// localizable. A missing colour scale is only logged.
    /// </summary>
    private void CheckParameters(
        MapContentQueryContext context,
        MapWidgetLayerConfigurationBase config,
        out MapWidgetMarkerLayerConfiguration markerLayerConfiguration,
        out HierarchyNodeView node,
        out TypeMetadataBase type)
    {
        _ = config.IsNotNull(nameof(config));
        _ = context.IsNotNull(nameof(context));

        if (config is not MapWidgetMarkerLayerConfiguration configuration)
        {
            throw new ArgumentException($"Configuration should be of type {nameof(MapWidgetMarkerLayerConfiguration)}");
        }

        markerLayerConfiguration = configuration;

        if (markerLayerConfiguration.ColorScale == null)
        {
            logger.LogDebug("No color scale provided");
        }

        HierarchyDefinition? hierarchyDefinition = hierarchyService.GetDefinition(context.HierarchyName);
        if (hierarchyDefinition == null)
        {
            throw new ArgumentException($"Hierarchy {context.HierarchyName} not found");
        }

        node = hierarchyService.GetNode(hierarchyDefinition, context.HierarchyNodeId);

        if (node == null)
        {
            throw new ArgumentException($"Node with id {context.HierarchyNodeId} not found in Hierarchy {context.HierarchyName!}");
        }

        // The type is matched by exact, case-sensitive equality of its CLR type name with
        // EntityType, and the first match wins.
        type = modelMetadata.Types.FirstOrDefault(t =>
                   t.ClrType.Name == configuration.EntityType) ??
               throw new ArgumentException($"Type with data contract {markerLayerConfiguration.EntityType} not found");

        // This check is what makes the ILocalizableEntity cast in CreateMarkerAsync valid for
        // every selected entity.
        if (!typeof(ILocalizableEntity).IsAssignableFrom(type.ClrType))
        {
            throw new ArgumentException(
                $"Type {type.ClrType} does not implement interface {typeof(ILocalizableEntity)}");
        }
    }

    private async Task<MapMarkerBase?> CreateMarkerAsync(
        IEntityBase entity,
        MapWidgetMarkerLayerConfiguration markerLayerConfiguration,
        TypeMetadataBase type,
        HierarchyNodeView node,
        IReadOnlyDictionary<string, Dictionary<Guid, AquavizDashboard>> mapDashboards,
        DateTime time)
    {
        var localizableEntity = (ILocalizableEntity)entity;
        if (localizableEntity.Location == null)
        {
            logger.LogDebug("No location found for entity with id {Id}", entity.Id);
            return null;
        }

        // The colour starts as the "time series not found" colour. It is replaced only when a time
        // series exists.
        var marker = new MapWidgetMarker
        {
            Id = entity.Id,
            Name = entity.Name,
            Location = new GeoLocation(localizableEntity.Location),
            MarkerType = type.ClrType.Name,
            Color = markerLayerConfiguration.ColorForTimeSeriesNotFound,
            IconCssClass = entitiesIconCssClassContainer.GetIconCssClass(entity)
        };

        var entityNodeView = node.FindEntity(entity.Id);

        // The dashboard tag is normalized the same way as the dictionary keys. Only a dashboard
        // attached to the entity's own hierarchy node is linked.
        var normalizedTag = markerLayerConfiguration.DashboardTag?.Trim().ToLower();
        if (normalizedTag != null && mapDashboards.TryGetValue(normalizedTag, out var dashboards) && dashboards.TryGetValue(entityNodeView.Id, out var dashboard))
        {
            marker.DashboardId = dashboard.DashboardId;
        }

        var timeSeries = RetrieveTimeSeries(markerLayerConfiguration, entity, type, entityNodeView);
        if (timeSeries == null)
            return marker;

        // The context time is rounded to seconds and queried as a single instant.
        var query = new InstantTimeSeriesQuery(DateTimeHelper.RoundToSeconds(time));
        var sample = await timeSeries.GetDataSampleAsync(query);
        // A null or missing sample gets its own colour, distinct from the case where no time
        // series was found.
        if (sample == null || sample.IsMissing)
        {
            marker.Color = markerLayerConfiguration.ColorForNoneOrMissingSample;
            return marker;
        }

        // Without a colour scale, a valid sample leaves the marker with the "time series not
        // found" colour.
        if (markerLayerConfiguration.ColorScale == null)
            return marker;

        marker.Color = markerLayerConfiguration.ColorScale.GetColor(sample.Value);

        return marker;
    }

    /// <summary>
    /// Looks up the time series in two ways. First it tries an entity property whose trimmed,
    /// lowercased name equals the normalized TimeSeriesTag. Otherwise it takes the first
    /// TimeSeriesBase&lt;double&gt; at HierarchyLevel.Zero under the entity's node whose attached
    /// tags contain the tag. For example, a TimeSeriesTag of " Flow " matches a property named
    /// "flow" or a series tagged "FLOW".
    /// </summary>
    private TimeSeriesBase<double>? RetrieveTimeSeries(MapWidgetMarkerLayerConfiguration markerLayerConfiguration,
        IObjectBase entity, TypeMetadataBase type, HierarchyNodeView entityNodeView)
    {
        var normalizedTimeSeriesTag = markerLayerConfiguration.TimeSeriesTag?.Trim().ToLower();

        // Because the tag is trimmed first, a whitespace-only tag is treated like a missing one.
        if (string.IsNullOrEmpty(normalizedTimeSeriesTag))
        {
            logger.LogDebug("No time series tag provided for entity {Id}", entity.Id);
            return null;
        }

        TimeSeriesBase<double>? timeSeries;
        var timeSeriesProperty = type.Properties.FirstOrDefault(p =>
            p.Name.Trim().ToLower() == normalizedTimeSeriesTag);

        if (timeSeriesProperty != null)
        {
            // Once a property matches by name, the tag search is never tried, even if the property
            // has the wrong shape.
            if (!typeof(IEntityReference).IsAssignableFrom(timeSeriesProperty.Type.ClrType))
            {
                logger.LogDebug(
                    "Property {TimeSeriesTag} found for entity {Id} but property is not an entity reference",
                    markerLayerConfiguration.TimeSeriesTag, entity.Id);
                return null;
            }

            var entityReferenceGenericArgs = timeSeriesProperty.Type.ClrType.GetGenericArguments();
            // The reference must have exactly one generic argument, and that argument must be
            // assignable to TimeSeriesBase<double>.
            if (entityReferenceGenericArgs.Length != 1 ||
                !typeof(TimeSeriesBase<double>).IsAssignableFrom(entityReferenceGenericArgs[0]))
            {
                logger.LogDebug(
                    "Property {TimeSeriesTag} found for entity {Id} but property is not a scalar time series reference",
                    markerLayerConfiguration.TimeSeriesTag, entity.Id);
                return null;
            }

            timeSeries =
                (TimeSeriesBase<double>)((IEntityReference)timeSeriesProperty.GetValue(entity)!).Instance;
        }
        else
        {
            timeSeries = entityNodeView
                .SelectEntities<TimeSeriesBase<double>>(HierarchyLevel.Zero).FirstOrDefault(s =>
                {
                    if (s.TryGetAttachedProperty<ScalarTimeSeriesTags>(out var propertyMetadata))
                    {
                        var tags = propertyMetadata.Tags;
                        // Series tags are trimmed and compared case-insensitively. A series whose
                        // tag list is null does not match.
                        return tags?.Any(tag => string.Equals(tag.Trim(), normalizedTimeSeriesTag,
                            StringComparison.OrdinalIgnoreCase)) == true;
                    }

                    return false;
                });
        }

        if (timeSeries != null)
        {
            return timeSeries;
        }

        logger.LogDebug("No time series with tags {TimeSeriesTag} found under entity with id {Id}",
            markerLayerConfiguration.TimeSeriesTag, entity.Id);
        return null;
    }
}
