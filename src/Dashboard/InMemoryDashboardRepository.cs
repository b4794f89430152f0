/*
 * Stores dashboards in a concurrent dictionary and keeps callers away from the stored instances by
 * round-tripping every dashboard through JSON on the way in and on the way out. Reads return a
 * fresh copy of each match, so a caller editing a result leaves the store unchanged. Saving copies
 * the input before it is given an id. The info methods read and change only the name and the
 * hierarchy node.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

/// <summary>
/// Keeps the dashboards in memory, keyed by id; it stores and hands out copies.
/// </summary>
internal class InMemoryDashboardRepository : IDashboardRepository
{
    /// <summary>
    /// Keyed by DashboardId; the values are private copies that no caller holds a reference to.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, AquavizDashboard> dashboards = new();

    /// <summary>
    /// Returns false when the id is unknown, including when a concurrent delete removed it first.
    /// </summary>
    public Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default) => Task.FromResult(dashboards.TryRemove(id, out _));

    public Task<AquavizDashboard?> GetAsync(Guid id, CancellationToken cancellationToken = default) =>
        Task.FromResult(dashboards.TryGetValue(id, out var dashboard) ? Copy(dashboard) : null);

    /// <summary>
    /// The dashboards whose attributes hold every custom attribute of the query.
    /// </summary>
    public Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query, CancellationToken cancellationToken = default) =>
        Task.FromResult<IEnumerable<AquavizDashboard>>(dashboards.Values
            .Where(d => (query.CustomAttributes ?? []).All(a => d.Attributes.TryGetValue(a.Key, out var value) && value == a.Value))
            .Select(Copy)
            .ToList());

    /// <summary>
    /// Builds a light view of each dashboard on the given nodes; the full dashboards are not
    /// copied.
    /// </summary>
    public Task<IEnumerable<AquavizDashboardInfo>> GetDashboardInfoAsync(IEnumerable<Guid> hierarchyNodeIds, CancellationToken cancellationToken = default)
    {
        // A hash set makes each lookup below constant-time and merges duplicate ids; an empty
        // input gives an empty result.
        var nodeIds = hierarchyNodeIds.ToHashSet();
        return Task.FromResult<IEnumerable<AquavizDashboardInfo>>(dashboards.Values
            .Where(d => nodeIds.Contains(d.HierarchyNodeId))
            .Select(d => new AquavizDashboardInfo { DashboardId = d.DashboardId, Name = d.Name, HierarchyNodeId = d.HierarchyNodeId })
            .ToList());
    }

    /// <summary>
    /// Creates or replaces the dashboard; one without an id gets a new one.
    /// </summary>
    public Task<AquavizDashboard> SaveAsync(AquavizDashboard dashboard, CancellationToken cancellationToken = default)
    {
        // Copying first means the caller's object never receives the generated id; the caller sees
        // it only in the returned copy.
        var stored = Copy(dashboard);
        if (stored.DashboardId == Guid.Empty)
        {
            stored.DashboardId = Guid.NewGuid();
        }

        // The indexer replaces an entry with the same id, so the last save wins.
        dashboards[stored.DashboardId] = stored;
        // A second copy is returned so that later edits by the caller cannot reach the stored
        // instance.
        return Task.FromResult(Copy(stored));
    }

    public Task<AquavizDashboardInfo> UpdateInfoAsync(AquavizDashboardInfo dashboardInfo, CancellationToken cancellationToken = default)
    {
        // The add factory throws, so an unknown id raises KeyNotFoundException and nothing is
        // added. The update builds a new copy rather than editing the stored one in place;
        // ConcurrentDictionary may run this lambda more than once under contention.
        dashboards.AddOrUpdate(dashboardInfo.DashboardId, _ => throw new KeyNotFoundException(), (_, stored) =>
        {
            var updated = Copy(stored);
            updated.Name = dashboardInfo.Name;
            updated.HierarchyNodeId = dashboardInfo.HierarchyNodeId;
            return updated;
        });
        // Returns the info exactly as passed in, not read back from the store.
        return Task.FromResult(dashboardInfo);
    }

    /// <summary>
    /// A deep copy via System.Text.Json with default options, so only what the serializer writes
    /// and reads survives the copy.
    /// </summary>
    private static AquavizDashboard Copy(AquavizDashboard dashboard) => JsonSerializer.Deserialize<AquavizDashboard>(JsonSerializer.Serialize(dashboard));
}
