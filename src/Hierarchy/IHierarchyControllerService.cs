using System;
using System.Collections.Generic;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

/// <summary>
/// Defined a service used to manage hierarchy nodes
/// </summary>
public interface IHierarchyControllerService
{
    /// <summary>
    /// Get hierarchy nodes
    /// </summary>
    /// <param name="criteria"></param>
    /// <returns>list of nodes if node id is null the all list if to be added else the childs of node to be detailed</returns>
    IReadOnlyList<HierarchyNodeModel> GetNodes(NodesQueryCriteria criteria);

    /// <summary>
    ///  Get entity Ids filtered by source (having at least one data content) in the expanded tree from a node in the hierarchy.
    /// </summary>
    /// <param name="hierarchyName">Name of the hierarchy</param>
    /// <param name="nodeId">The starting node</param>
    /// <param name="sources">the array of source</param>
    /// <return> Filtered entity Ids </return>
    IReadOnlyList<HierarchyNodeModel> FilterEntityIds(string hierarchyName, Guid? nodeId, DataSource[] sources);
}
