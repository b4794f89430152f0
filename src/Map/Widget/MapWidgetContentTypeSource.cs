/*
 * Carries a map widget's configuration as the source of a map content query.
 */
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

public class MapWidgetContentTypeSource : MapContentSourceBase
{
    public MapWidgetConfiguration MapWidgetConfiguration { get; init; }

}
