using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// Analytic view repository interface
/// </summary>
public interface IAnalyticViewRepository
{
    /// <summary>
    /// Get an analytic view by its identifier
    /// </summary>
    /// <param name="id">analytic view identifier</param>
    /// <returns>analytic view</returns>
    Task<AnalyticView?> GetAsync(Guid id);

    /// <summary>
    /// Get analytic views
    /// </summary>
    /// <param name="query">the query criteria</param>
    /// <returns>analytic views</returns>
    Task<IReadOnlyList<AnalyticView>> GetAsync(AnalyticViewQuery query);

    /// <summary>
    /// Save an analytic view
    /// </summary>
    /// <param name="view">the view to save</param>
    /// <returns>saved view</returns>
    Task<AnalyticView> SaveAsync(AnalyticView view);

    /// <summary>
    /// Remove an analytic view
    /// </summary>
    /// <param name="id">the view identifier</param>
    /// <returns>true if deleted, false otherwise</returns>
    Task<bool> DeleteAsync(Guid id);
}
