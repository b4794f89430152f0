/*
 * Supports searching entities in a named hierarchy: checking whether search is allowed, listing
 * the asset types and attributes to filter by, then searching with criteria.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

public interface IHierarchySearchService
{
    /// <summary>
    /// Permission is asked per hierarchy name, so search can differ between hierarchies.
    /// </summary>
    Task<bool> IsSearchAllowedAsync(string hierarchyName);
    Task<IReadOnlyList<AssetType>> GetFilteringTypesAsync(string hierarchyName);

    Task<IReadOnlyList<AssetAttribute>> GetFilteringAttributesAsync(string hierarchyName, [FromBody] string[] types);

    /// <summary>
    /// Unlike the other members, search runs synchronously and returns a lazily enumerable
    /// sequence.
    /// </summary>
    IEnumerable<HierarchyNodeView> SearchEntitiesInHierarchy(NodesQueryCriteria criteria);
}
