using System.Collections.Concurrent;
using System.Text.Json;

namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// Keeps the analytic views in memory, keyed by id; it stores and hands out copies.
/// </summary>
internal class InMemoryAnalyticViewRepository : IAnalyticViewRepository
{
    private readonly ConcurrentDictionary<Guid, AnalyticView> views = new();

    public Task<AnalyticView?> GetAsync(Guid id) => Task.FromResult(views.TryGetValue(id, out var view) ? Copy(view) : null);

    /// <summary>
    /// The views of the query's nodes that are public or owned by the query's user (each criterion only when given).
    /// </summary>
    public Task<IReadOnlyList<AnalyticView>> GetAsync(AnalyticViewQuery query) =>
        Task.FromResult<IReadOnlyList<AnalyticView>>(views.Values
            .Where(v => query.Id == null || v.Id == query.Id)
            .Where(v => query.IsPublic == null || v.IsPublic == query.IsPublic)
            .Where(v => query.HierarchyNodeIds == null || query.HierarchyNodeIds.Contains(v.HierarchyNodeId))
            .Where(v => query.User == null || v.IsPublic || v.Owner == query.User)
            .Select(Copy)
            .ToList());

    public Task<AnalyticView> SaveAsync(AnalyticView view)
    {
        var stored = Copy(view);
        if (stored.Id == Guid.Empty)
        {
            stored.Id = Guid.NewGuid();
        }

        views[stored.Id] = stored;
        return Task.FromResult(Copy(stored));
    }

    public Task<bool> DeleteAsync(Guid id) => Task.FromResult(views.TryRemove(id, out _));

    private static AnalyticView Copy(AnalyticView view) => JsonSerializer.Deserialize<AnalyticView>(JsonSerializer.Serialize(view));
}
