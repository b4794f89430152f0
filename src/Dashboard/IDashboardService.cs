using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

/// <summary>
/// Service side of dashboard management. It mirrors the repository's delete, get, save and info
/// update, and adds what the repository lacks. LockDashboardAsync sets or clears the lock held by
/// the current user and returns null when no dashboard is returned. GetDashboardsInfoAsync takes a
/// single hierarchy node, while the repository takes a list of nodes. GenerateAsync builds a
/// dashboard from a template using a GenerateDashboardCommand. GenerateAsync takes no cancellation
/// token, so a generation that has started cannot be cancelled through this interface. GetAsync by
/// id returns null when no dashboard matches, so callers must handle that case.
/// </summary>
public interface IDashboardService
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
    /// Find all dashboards info based on hierarchy node id.
    /// </summary>
    /// <param name="hierarchyNodeId">The hierarchy node id.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The dashboard info collection.</returns>
    Task<IEnumerable<AquavizDashboardInfo>> GetDashboardsInfoAsync(Guid hierarchyNodeId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Find all dashboards based on search query.
    /// </summary>
    /// <param name="query">The search query.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>The dashboard collection.</returns>
    Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    ///  Lock the dashboard with the current user or unlock it.
    /// </summary>
    /// <param name="id">The dashboard id.</param>
    /// <param name="isLock">True if lock the dashboard; False if unlock it</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    Task<AquavizDashboard?> LockDashboardAsync(Guid id, bool isLock, CancellationToken cancellationToken = default);

    /// <summary>
    /// Create a new dashboard.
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

    /// <summary>
    /// Generate a new Dashboard from template. 
    /// </summary>
    /// <param name="command">The dashboard generation arguments</param>
    /// <returns>The templated Dashboard</returns>
    Task<AquavizDashboard> GenerateAsync(GenerateDashboardCommand command);
}
