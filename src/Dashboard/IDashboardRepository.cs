using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

/// <summary>
/// Repository perform create, delete and get operation on dashboard.
/// </summary>
public interface IDashboardRepository
{
    /// <summary>
    /// Delete dashboard by id.
    /// </summary>
    /// <param name="id">The dashboard id.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>True if dashboard is deleted.</returns>
    Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Find a dashboard by id.
    /// </summary>
    /// <param name="id">The dashboard id.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The dashboard.</returns>
    Task<AquavizDashboard?> GetAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Find all dashboards based on search query.
    /// </summary>
    /// <param name="query">The dashboard query.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The dashboard collection.</returns>
    Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Find all dashboards info based on hierarchy node ids.
    /// </summary>
    /// <param name="hierarchyNodeIds">The hierarchy node ids.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The dashboard info collection.</returns>
    Task<IEnumerable<AquavizDashboardInfo>> GetDashboardInfoAsync(IEnumerable<Guid> hierarchyNodeIds, CancellationToken cancellationToken = default);

    /// <summary>
    /// Create new dashboard.
    /// </summary>
    /// <param name="dashboard">The dashboard.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The created dashboard.</returns>
    Task<AquavizDashboard> SaveAsync(AquavizDashboard dashboard, CancellationToken cancellationToken = default);

    /// <summary>
    /// Update dashboard info.
    /// </summary>
    /// <param name="dashboardInfo">The dashboard information.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The updated dashboard.</returns>
    Task<AquavizDashboardInfo> UpdateInfoAsync(AquavizDashboardInfo dashboardInfo, CancellationToken cancellationToken = default);
}
