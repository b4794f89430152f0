/*
 * Scheduled workflow that deletes history rows older than the configured retention duration,
 * counted back from the current UTC time. Services are taken from the execution context, and the
 * repository is resolved in its own scope for the delete. Progress is reported as complete and the
 * deleted row count is logged.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Removes the tasks history entries that are older than the configured retention duration.
/// </summary>
[ExcludeFromCodeCoverage]
internal class TasksHistoryPurgeTask : IAsyncTaskWorkflow
{
    /// <summary>
    /// The synchronous entry point blocks until the async version finishes.
    /// </summary>
    public void Execute(ITaskExecutionContext context) => AsyncHelper.RunSynchronously(() => ExecuteAsync(context));

    public async Task ExecuteAsync(ITaskExecutionContext context)
    {
        var options = context.GetService<IOptions<TasksHistoryOptions>>();
        var logger = context.GetService<ILogger<TasksHistoryPurgeTask>>();
        var timeService = context.GetService<ITimeService>();
        var rootServiceProvider = context.GetService<IRootServiceProvider>();

        var retentionDuration = options.Value.RetentionDuration;
        // With a 30-day retention, the cutoff is exactly 30 days before the current UTC time.
        var retentionDate = timeService.GetCurrentUtcTime() - retentionDuration;

        // The repository is resolved in a new scope from the root provider, which lasts only for
        // this delete call.
        var deletedRowsCount =
            await rootServiceProvider.RunUnderServiceScopeAsync<ITasksHistoryRepository, int>(historyRepository =>

            historyRepository.DeleteTasksHistoriesAsync(retentionDate, context.CancellationToken));

        // The purge is a single step, so progress goes straight to one out of one.
        context.Progress.Report(1, 1);

        logger.LogInformation(
            "{DeleteRowsCount} rows of history with a retention duration of {RetentionPeriodDuration} day(s) have been purged ",
            deletedRowsCount, retentionDuration.TotalDays);
    }
}
