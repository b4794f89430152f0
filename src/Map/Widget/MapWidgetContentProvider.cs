/*
 * Builds the map content for a map widget query. It checks the query, requires its source to be a
 * MapWidgetContentTypeSource and can narrow the widget's layer configurations to the filter's
 * layer ids. For each configuration's type it gets a builder from the layer builder manager, then
 * collects the layers that builders return. Layers are built one after another, in configuration
 * order.
 */
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using FendaVia.Em2s;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

internal class MapWidgetContentProvider : IMapContentProvider
{
    private readonly IMapWidgetLayerBuilderManager mapWidgetLayerBuilderManager;
    private readonly ILogger<MapWidgetContentProvider> logger;

    public MapWidgetContentProvider(
        IMapWidgetLayerBuilderManager mapWidgetLayerBuilderManager,
        ILogger<MapWidgetContentProvider> logger)
    {
        this.mapWidgetLayerBuilderManager = mapWidgetLayerBuilderManager;
        this.logger = logger;
    }

    public Task<MapContent> GetAsync(MapContentQuery query, CancellationToken cancellationToken = default)
    {
        ValidationHelper.IsNotNull(query, nameof(query));
        ValidationHelper.IsNotNull(query.Context, "Context");
        ValidationHelper.IsNotNull(query.Source, "Source");
        
        // A source of any other type becomes null here and is rejected with an ArgumentException
        // instead of an InvalidCastException.
        var source = query.Source as MapWidgetContentTypeSource;
        if (source is null)
        {
            throw new ArgumentException("Source in query must be of type MapWidgetContentTypeSource");

        }

        // A missing widget configuration or layer list is not an error: the caller gets a
        // completed task holding empty content.
        if (source.MapWidgetConfiguration?.LayersConfiguration is null)
        {
            return Task.FromResult(new MapContent());
        }

        ICollection<MapWidgetLayerConfigurationBase> mapLayerConfigurations = source.MapWidgetConfiguration.LayersConfiguration;
        
        // A null filter, a null id list or an empty list makes this comparison false, so all
        // layers are kept. The join keeps configuration order, ignores ids with no configuration
        // and repeats a configuration once per duplicate id, so ids [a, a] build layer a twice.
        if (query.Filter?.LayerIds?.Count > 0)
        {
            mapLayerConfigurations = mapLayerConfigurations
                .Join(query.Filter.LayerIds, c => c.Id, l => l, (c, _) => c)
                .ToArray();
        }
 
        return GetMapContentAsync(query, mapLayerConfigurations, cancellationToken);
    }

    private async Task<MapContent> GetMapContentAsync(MapContentQuery query, System.Collections.Generic.ICollection<MapWidgetLayerConfigurationBase> configurations,
    CancellationToken cancellationToken)
    {
        var content = new MapContent();
        foreach (var layerConfiguration in configurations)
        {
            // A cancelled token throws before the next layer, and layers already built are lost
            // with the unreturned content.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                var builder = mapWidgetLayerBuilderManager.GetBuilder(layerConfiguration.Type);
                if (builder is null)
                {
                    logger.LogDebug("No layer builder found for type : {Type}", layerConfiguration.Type);
                    continue;
                }
                // A builder may return null, and that layer is left out.
                var layer = await builder.BuildAsync(query.Context, layerConfiguration, cancellationToken);
                if (layer is not null)
                {
                    content.Layers.Add(layer);
                }

            }
            catch (MapWidgetLayerBuilderNotfoundException)
            {
                // An unknown layer type is logged and skipped. Other exceptions, such as a builder
                // type missing from the service container, propagate and fail the whole request.
                logger.LogDebug("No layer builder found for type : {Type}", layerConfiguration.Type);
            }
        }

        return content;
    }

}
