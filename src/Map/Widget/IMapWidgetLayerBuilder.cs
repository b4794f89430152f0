using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

/// <summary>
/// Builds one layer of a map widget from its configuration.
/// </summary>
public interface IMapWidgetLayerBuilder
{
    Task<MapLayerBase> BuildAsync(MapContentQueryContext context, MapWidgetLayerConfigurationBase config, CancellationToken cancellationToken = default);
}
