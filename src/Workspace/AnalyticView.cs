using Lordetro.Em2s.Application.BuildingBlocks.Json;
using Lordetro.Em2s.Application.Web.API.Search;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// Defines the analytic view.
/// </summary>
public class AnalyticView
{
    /// <summary>
    /// Gets or sets the analytic view identifier.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the analytic view's name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the analytic view's description.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Gets or sets the owner's username.
    /// </summary>
    public string? Owner { get; set; }

    /// <summary>
    /// Gets or sets the chart view's configuration.
    /// </summary>
    [JsonConverter(typeof(JsonObjectConverter))]
    public object? ChartConfiguration { get; set; }

    /// <summary>
    /// Gets or sets the layout view's view type.
    /// </summary>
    public Layout LayoutTypeView { get; set; }

    /// <summary>
    /// Gets or sets the analytic view's period.
    /// </summary>
    public AnalyticViewPeriod Period { get; set; }

    /// <summary>
    /// Specifies whether the analytic view is public or private.
    /// </summary>
    public bool IsPublic { get; set; }

    /// <summary>
    /// Gets or sets the analytic view's hierarchy node identifier.
    /// </summary>
    public Guid HierarchyNodeId { get; set; }

    /// <summary>
    /// Gets or sets the analytic view forecast mode.
    /// </summary>
    public bool? ForecastModeEnabled { get; set; }
}
