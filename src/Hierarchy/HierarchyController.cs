using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using Lordetro.Em2s.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

/// <summary>
/// Endpoints for browsing, filtering and searching the asset tree of a named hierarchy.
/// </summary>
[ApiController]
[Route("api/em2s.platform/[controller]")]
[ApiExplorerSettings(GroupName = ApiGroupNames.CommonV1)]
public class HierarchyController : ControllerBase
{
    private readonly IHierarchyControllerService hierarchyControllerService;
    private readonly IHierarchySearchService hierarchySearchService;

    public HierarchyController(IHierarchyControllerService hierarchyControllerService,
        IHierarchySearchService hierarchySearchService)
    {
        this.hierarchyControllerService = hierarchyControllerService;
        this.hierarchySearchService = hierarchySearchService;
    }

    /// <summary>
    ///     Filter entity ids in the hierarchy.
    /// </summary>
    /// <param name="hierarchyName">The hierarchy name</param> 
    /// <param name="nodeId">The node ID (can be empty)</param> 
    /// <param name="sources">Data sources</param> 
    [HttpPost("filter/{hierarchyName}")]
    public ActionResult<IReadOnlyList<HierarchyNodeModel>> FilterEntityIds(string hierarchyName,
        [FromQuery] Guid? nodeId, [FromBody] DataSource[] sources)
    {
        _ = hierarchyName.IsNotNullOrWhiteSpace(nameof(hierarchyName));
        // nodeId is optional, but if present it must pass the id check.
        _ = nodeId.IsValidId(nameof(nodeId));
        _ = sources.IsNotNull(nameof(sources));
        // An unknown hierarchy name maps to 404. Other exceptions propagate.
        try
        {
            var data = hierarchyControllerService.FilterEntityIds(hierarchyName, nodeId, sources);
            return this.OkTyped(data);
        }
        catch (HierarchyNotFoundException)
        {
            return NotFound();
        }
    }

    /// <summary>
    ///     Returns the hierarchy nodes under the requested node and specified hierarchy.
    /// </summary>
    /// <param name="criteria">The criteria<see cref="NodesQueryCriteria" />.</param>
    /// <returns>The <see cref="ActionResult{TValue}" /> holding the child nodes.</returns>
    [HttpPost("getChildren")]
    public ActionResult<IReadOnlyList<HierarchyNodeModel>> GetChildrenNodes(NodesQueryCriteria criteria)
    {
        // criteria binds from the body, so null means a missing or unreadable body. The hierarchy
        // name is required, and a name the service cannot find yields 404.
        _ = criteria.IsNotNull();
        _ = criteria.HierarchyName.IsNotNullOrWhiteSpace(nameof(criteria.HierarchyName));

        try
        {
            var nodeModels = hierarchyControllerService.GetNodes(criteria);
            return this.OkTyped(nodeModels);
        }
        catch (HierarchyNotFoundException)
        {
            return NotFound();
        }
    }

    /// <summary>
    ///     Returns the filtering attributes for a given hierarchy.
    ///     The collection could vary depending on the provided types.
    /// </summary>
    /// <returns>The attributes.</returns>
    [HttpPost("{hierarchyName}/filtering/attributes")]
    public Task<IReadOnlyList<AssetAttribute>> GetFilteringAttributes(string hierarchyName, [FromBody] string?[]? types)
    {
        // The types may be null or contain nulls and are passed through unchecked. An unknown
        // hierarchy name is not mapped to 404 here, unlike the POST endpoints above.
        return hierarchySearchService.GetFilteringAttributesAsync(hierarchyName, types);
    }

    /// <summary>
    ///     Returns the filtering types for a given hierarchy.
    /// </summary>
    /// <returns>The types.</returns>
    [HttpGet("{hierarchyName}/filtering/types")]
    public Task<IReadOnlyList<AssetType>> GetFilteringTypes(string hierarchyName)
    {
        return hierarchySearchService.GetFilteringTypesAsync(hierarchyName);
    }

    /// <summary>
    ///     Returns the search state for a given hierarchy.
    /// </summary>
    /// <returns>The search state.</returns>
    [HttpGet("{hierarchyName}/searchState")]
    public Task<bool> IsSearchAllowed(string hierarchyName)
    {
        // Returns whether search is enabled for the hierarchy, so clients can hide search when it
        // is false.
        return hierarchySearchService.IsSearchAllowedAsync(hierarchyName);
    }
}
