/*
 * Returns the map widget layer builder registered for a layer type identifier.
 */
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

internal interface IMapWidgetLayerBuilderManager
{
    public IMapWidgetLayerBuilder GetBuilder(string layerTypeId);
}
