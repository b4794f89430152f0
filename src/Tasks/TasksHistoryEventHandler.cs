/*
 * Turns each task-completed event into a TaskHistory record and saves it through the history
 * repository, which is where TaskService later reads past runs. One record is written per event,
 * copying the run's identity, timing, status, logs and metadata.
 */
using Lordetro.Em2s.Bus;
using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Event handler that stores the data of a task when a TaskCompleted event is received.
/// </summary>
internal class TasksHistoryEventHandler : IInternalEventHandler<ITaskCompleted>
{
    private readonly ITasksHistoryRepository tasksHistoryRepository;

    public TasksHistoryEventHandler(ITasksHistoryRepository tasksHistoryRepository)
    {
        this.tasksHistoryRepository = tasksHistoryRepository;
    }

    public async Task HandleAsync(IInternalEventReceptionContext<ITaskCompleted> context,
        CancellationToken cancellationToken = default)
    {
        // A null Metadata stays null; a null metadata entry is kept under its key with a null
        // label and value.
        TaskHistory taskHistory = new()
        {
            Id = context.Event.Id,
            TaskId = context.Event.TaskId,
            Name = context.Event.Name,
            StartTime = context.Event.StartTime,
            EndTime = context.Event.EndTime,
            Duration = context.Event.Duration,
            Status = context.Event.Status,
            Metadata = context.Event.Metadata?.ToDictionary(md => md.Key, md => new TaskHistoryMetaData(md.Value?.Label, md.Value?.Value)),
            Logs = context.Event.Logs
        };

        await tasksHistoryRepository.SaveTaskHistoryAsync(taskHistory, cancellationToken);
    }
}
