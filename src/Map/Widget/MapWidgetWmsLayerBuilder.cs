/*
 * Builds a WMS map layer by copying Id, Layer, Name and Url from the configuration. No data is
 * fetched, so the result is returned as an already completed task.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

internal class MapWidgetWmsLayerBuilder : IMapWidgetLayerBuilder
{
    public Task<MapLayerBase> BuildAsync(MapContentQueryContext context, MapWidgetLayerConfigurationBase config, CancellationToken cancellationToken = default)
    {
        _ = context.IsNotNull(nameof(context));
        _ = config.IsNotNull(nameof(config));

        // A null context or config is rejected first. Any non-WMS configuration then throws
        // ArgumentException.
        if (config is not MapWidgetWmsLayerConfiguration wmsLayerConfiguration)
        {
            throw new ArgumentException($"Configuration should be of type {nameof(MapWidgetWmsLayerConfiguration)}");
        }

        return Task.FromResult<MapLayerBase>(new MapWmsLayer
        {
            Id = wmsLayerConfiguration.Id,
            Layer = wmsLayerConfiguration.Layer,
            Name = wmsLayerConfiguration.Name,
            Url = wmsLayerConfiguration.Url
        });
    }
}
