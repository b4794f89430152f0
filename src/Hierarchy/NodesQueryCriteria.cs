using System.ComponentModel.DataAnnotations;
using Lordetro.Em2s.Application.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

/// <summary>
/// Represents a query criteria to retrieve hierarchy nodes.
/// </summary>
public class NodesQueryCriteria
{
    /// <summary>
    /// Gets the name of the hierarchy from which the nodes must be retrieved.
    /// </summary>
    [Required]
    public string HierarchyName { get; init; }

    /// <summary>
    /// Gets the load mode of the nodes.
    /// </summary>
    public HierarchyLoadMode LoadMode { get; init; }

    /// <summary>
    /// Gets the id of the parent node of the nodes to retrieve.
    /// </summary>
    public Guid? ParentNodeId { get; init; }

    /// <summary>
    /// Gets a value indicating whether to include (or not) the parent node when building the result.
    /// </summary>
    public bool? IncludeParent { get; init; }

    /// <summary>
    /// Gets the search criteria for the request
    /// </summary>
    public NodesSearchCriteria SearchCriteria { get; init; }

    /// <summary>
    /// Gets the context in which the view is loaded.
    /// </summary>
    public HierarchyViewContext Context { get; init; }
    
    /// <summary>
    /// Gets the target node for which the view is loaded.
    /// </summary>
    public Guid? TargetNodeId { get; init; }

    /// <summary>
    /// Gets the name of the view to load.
    /// </summary>
    public string HierarchyView { get; init; }
}
