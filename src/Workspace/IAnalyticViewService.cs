using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// Service side of analytic views, with the same operations as the repository. GetAsync returns
/// null for an unknown id. DeleteAsync returns false when nothing was deleted.
/// </summary>
public interface IAnalyticViewService
{
    /// <summary>
    /// Get an analytic view by its identifier
    /// </summary>
    /// <param name="analyticViewId">analytic view identifier</param>
    /// <returns>analytic view</returns>
    Task<AnalyticView?> GetAsync(Guid analyticViewId);

    /// <summary>
    /// Get an analytic views
    /// </summary>
    /// <param name="query">analytic views query</param>
    /// <returns>analytic views</returns>
    Task<IReadOnlyList<AnalyticView>> GetAsync(AnalyticViewQuery query);

    /// <summary>
    /// Save an analytic view
    /// </summary>
    /// <param name="analyticView">analytic view to save</param>
    /// <returns>saved analytic view</returns>
    Task<AnalyticView> SaveAsync(AnalyticView analyticView);

    /// <summary>
    /// Delete an analytic view by its identifier
    /// </summary>
    /// <param name="analyticViewId">analytic view identifier</param>
    /// <returns>result</returns>
    Task<bool> DeleteAsync(Guid analyticViewId);
}
