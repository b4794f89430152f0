using System.ComponentModel.DataAnnotations;
using Lordetro.Em2s.Application.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

/// <summary>
/// Defines parameters for querying dashboards based on various attributes.
/// </summary>
public class DashboardQuery {
    /// <summary>
    /// CustomAttributes starts empty so it is not null when the body omits it. An explicit null in
    /// the body can still replace it, which is why the controller tests for null.
    /// </summary>
    public DashboardQuery() {
        CustomAttributes = new Dictionary<string, string>();
    }
    /// <summary>
    /// Gets a value indicating whether to create a new dashboard if none exist based on the query.
    /// </summary>
    public bool CreateIfNotExists { get; init; }
    
    /// <summary>
    /// Gets a dictionary of custom attributes to filter dashboards.
    /// </summary>
    public Dictionary<string, string> CustomAttributes { get; init; }
    
    /// <summary>
    /// Gets or sets the ID of the hierarchy node to which the dashboard belongs. Mandatory.
    /// </summary>
    [Required]
    public Guid? HierarchyNodeId{ get; init; }
    
    /// <summary>
    /// Gets the tag associated with the dashboard. Optional.
    /// </summary>
    public string? Tag { get; init; }
}
