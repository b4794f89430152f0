using System.Collections.Concurrent;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Keeps the histories of ended task runs in memory, keyed by task and run.
/// </summary>
internal class InMemoryTasksHistoryRepository : ITasksHistoryRepository
{
    private readonly ConcurrentDictionary<(Guid TaskId, int Id), TaskHistory> histories = new();

    /// <summary>
    /// The runs that started at or after the start and ended at or before the end (each bound only when given).
    /// </summary>
    public Task<IReadOnlyCollection<TaskHistory>> QueryTasksHistoriesAsync(TasksHistoryQueryCriteria historyQuery, CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyCollection<TaskHistory>>(histories.Values
            .Where(h => historyQuery.StartTime == null || h.StartTime >= historyQuery.StartTime)
            .Where(h => historyQuery.EndTime == null || (h.EndTime ?? h.StartTime) <= historyQuery.EndTime)
            .OrderBy(h => h.StartTime)
            .ToList());

    public Task SaveTaskHistoryAsync(TaskHistory taskHistory, CancellationToken cancellationToken = default)
    {
        histories[(taskHistory.TaskId, taskHistory.Id)] = taskHistory;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes the runs that ended before the date and tells how many went.
    /// </summary>
    public Task<int> DeleteTasksHistoriesAsync(DateTime retentionDate, CancellationToken cancellationToken = default)
    {
        var removed = histories.Where(h => (h.Value.EndTime ?? h.Value.StartTime) < retentionDate).Count(h => histories.TryRemove(h.Key, out _));
        return Task.FromResult(removed);
    }
}
