/*
 * Client callbacks for task lifecycle events and for the scheduler starting.
 */
namespace Lordetro.Em2s.Application.Web.API.Tasks;

internal interface ITaskHubClient
{
    /// <summary>
    /// These callbacks return void rather than Task, so callers cannot await delivery.
    /// </summary>
    void OnTaskCreatedEvent(TaskInstanceDto task);

    void OnTaskProgressUpdatedEvent(TaskInstanceDto task);

    void OnTaskCompletedEvent(TaskInstanceDto task);

    void OnTaskScheduledEvent(TaskScheduledDto taskScheduled);

    void OnSchedulerStartedEvent();
}
