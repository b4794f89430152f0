/*
 * Stores task history entries, queries them by criteria and purges them by a retention date.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

public interface ITasksHistoryRepository
{
    Task<IReadOnlyCollection<TaskHistory>> QueryTasksHistoriesAsync(TasksHistoryQueryCriteria historyQuery, CancellationToken cancellationToken = default);

    Task SaveTaskHistoryAsync(TaskHistory taskHistory, CancellationToken cancellationToken = default);

    /// <summary>
    /// Removal is driven by a single retention date rather than by ids and returns an integer
    /// result.
    /// </summary>
    Task<int> DeleteTasksHistoriesAsync(DateTime retentionDate, CancellationToken cancellationToken = default);
}
