/*
 * A map marker that can carry the id of a dashboard.
 */
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using System;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

public class MapWidgetMarker : MapMarkerBase
{
    public Guid? DashboardId { get; set; }

}
