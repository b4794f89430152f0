/*
 * Builds the task list for a time window by merging completed runs read from the history
 * repository with what the scheduler holds in memory, which is each task definition's next
 * scheduled occurrence and its live runs. Live runs whose id was already found in history are
 * skipped. The merged list is kept to the window, sorted by start time, then cut down to what the
 * current user may see unless that user is an admin. Every DTO is finished by
 * FillMetadataProperties, which sets the name, launcher and attributes.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

internal class TaskService : ITaskService
{
    private readonly ITasksHistoryRepository taskHistoryRepository;
    private readonly IScheduler scheduler;
    private readonly IAuthorizationChecker authorizationChecker;
    private readonly ITimeService timeService;

    public TaskService(ITasksHistoryRepository taskHistoryRepository, IScheduler scheduler,
        IAuthorizationChecker authorizationChecker, ITimeService timeService)
    {
        this.taskHistoryRepository = taskHistoryRepository;
        this.scheduler = scheduler;
        this.authorizationChecker = authorizationChecker;
        this.timeService = timeService;
    }

    public async Task<IReadOnlyCollection<TaskInstanceDto>> GetTasksAsync(DateTime startTime, DateTime endTime,
        CancellationToken cancellationToken)
    {
        // A missing bound arrives as default(DateTime); the start's already filters nothing, the end's takes the latest date.
        endTime = endTime == default ? DateTime.MaxValue : endTime;

        // Past runs come from history; their ids are collected so that the same runs, still held in
        // memory, are not listed twice.
        var tasksHistories = await taskHistoryRepository.QueryTasksHistoriesAsync(new TasksHistoryQueryCriteria { StartTime = startTime, EndTime = endTime }, cancellationToken);
        var taskHistoryIds = new HashSet<int>();

        var taskInstanceClients = new TaskInstanceDto[tasksHistories.Count];
        for (var i = 0; i < tasksHistories.Count; i++)
        {
            var taskHistory = tasksHistories.ElementAt(i);
            taskHistoryIds.Add(taskHistory.Id);
            // History metadata is rewrapped as TaskMetaDataAttribute so both sources feed
            // FillMetadataProperties the same way; a run with no metadata gives null here, which
            // that method treats like an empty dictionary.
            var metadata =
                taskHistory.Metadata?.ToDictionary(md => md.Key, md => new TaskMetaDataAttribute(LocalizableString.FromString(md.Value.Label), md.Value.Value));
            taskInstanceClients[i] = ToTaskInstanceClient(taskHistory, metadata);
        }

        // The current UTC time is the reference from which each trigger's next occurrence is
        // computed, in the service's time zone.
        var taskDefinitionsInstances = CreateTaskInstanceClients(scheduler.FindTasks(new TaskCriteria()), timeService.GetCurrentUtcTime(), timeService.TimeZone, taskHistoryIds);

        // Scheduled entries have no EndTime, so only the start bound applies to them; for example,
        // with startTime at 08:00, a run that started at 07:59 is dropped even if it ended inside
        // the window.
        var taskInstances = taskInstanceClients.Concat(taskDefinitionsInstances)
            .Where(t => startTime <= t.StartTime && (t.EndTime == null || t.EndTime.Value <= endTime))
            .OrderBy(t => t.StartTime)
            .ToArray();

        return await FilterTaskInstancesByUserHierarchy(taskInstances);
    }

    /// <summary>
    /// History rows are written from task-completed events, so their progress is always reported as
    /// full.
    /// </summary>
    private static TaskInstanceDto ToTaskInstanceClient(TaskHistory taskHistory,
        Dictionary<string, TaskMetaDataAttribute>? metadata)
    {
        return new TaskInstanceDto
        {
            Id = taskHistory.Id,
            TaskId = taskHistory.TaskId,
            Status = taskHistory.Status,
            StartTime = taskHistory.StartTime,
            EndTime = taskHistory.EndTime,
            Duration = taskHistory.Duration,
            ProgressValue = 1,
            Logs = taskHistory.Logs.Select(message => new TaskInstanceLogEntryDto { Message = message }).ToArray()
        }.FillMetadataProperties(taskHistory.Name, metadata);
    }

    /// <summary>
    /// Metadata comes from the owning definition, not the run; a task with no name passes a null
    /// task name.
    /// </summary>
    private static TaskInstanceDto ToTaskInstanceClient(ITaskInstance taskInstance, Dictionary<string, TaskMetaDataAttribute> metadataAttributes)
    {
        return new TaskInstanceDto
        {
            Id = taskInstance.Id,
            TaskId = taskInstance.Task.UniqueId,
            Status = taskInstance.Status,
            StartTime = taskInstance.StartTime,
            EndTime = taskInstance.EndTime,
            Duration = taskInstance.Duration,
            ProgressValue = taskInstance.ProgressionValue,
            Logs = taskInstance.Log.Select(entry => new TaskInstanceLogEntryDto { Message = entry.Message }).ToArray()
        }.FillMetadataProperties(taskInstance.Task?.Name?.Value, metadataAttributes);
    }

    /// <summary>
    /// Lazy iterator: nothing is read from the scheduler until the Concat in GetTasksAsync is
    /// enumerated. Each definition yields at most one scheduled entry, followed by its live runs.
    /// </summary>
    private static IEnumerable<TaskInstanceDto> CreateTaskInstanceClients(IEnumerable<TaskDefinition> taskDefinitions,
        DateTime refTime, TimeZoneInfo timeZoneInfo, HashSet<int> historizedInstanceIds)
    {
        foreach (var taskDefinition in taskDefinitions)
        {
            var nextScheduleDate = GetNextScheduleDate(taskDefinition, refTime, timeZoneInfo);
            if (nextScheduleDate is not null)
            {
                // A scheduled entry has no run yet, so Id, EndTime and progress keep their
                // defaults.
                yield return new TaskInstanceDto
                {
                    TaskId = taskDefinition.UniqueId,
                    StartTime = nextScheduleDate.Value,
                    Status = TaskInstanceStatus.Scheduled
                }.FillMetadataProperties(taskDefinition.Name, taskDefinition.MetadataAttributes);
            }

            // Live runs are listed only when they have no history in the range, otherwise the same
            // run would appear from both sources.
            foreach (var taskInstance in taskDefinition.Instances.Where(i => !historizedInstanceIds.Contains(i.Id)))
            {
                yield return ToTaskInstanceClient(taskInstance, taskDefinition.MetadataAttributes);
            }
        }
    }

    /// <summary>
    /// Keeps the earliest next occurrence across all scheduled triggers, for example 10:00 and
    /// 08:00 give 08:00; null when the definition has no scheduled trigger, so no scheduled entry
    /// is listed.
    /// </summary>
    private static DateTime? GetNextScheduleDate(TaskDefinition taskDefinition, DateTime refTime,
        TimeZoneInfo timeZoneInfo)
    {
        DateTime? result = null;
        foreach (var scheduledTaskTrigger in taskDefinition.Triggers.OfType<ScheduledTaskTrigger>())
        {
            var nextScheduledDate = scheduledTaskTrigger.Period.GetNext(refTime, timeZoneInfo);
            if (result is null || result > nextScheduledDate)
            {
                result = nextScheduledDate;
            }
        }

        return result;
    }

    /// <summary>
    /// For non-admins, an instance is kept only when its entity ids attribute exists and every
    /// listed node grants DataAdministration; instances with null TaskAttributes or without that
    /// key are left out.
    /// </summary>
    private async Task<IReadOnlyCollection<TaskInstanceDto>> FilterTaskInstancesByUserHierarchy(IReadOnlyCollection<TaskInstanceDto> taskInstances)
    {
        // Admin already have all perms
        if (await authorizationChecker.IsCurrentUserAdmin())
        {
            return taskInstances;
        }

        List<TaskInstanceDto> result = new();
        foreach (var taskInstance in taskInstances)
        {
            if (taskInstance.TaskAttributes?.TryGetValue(TaskAttribute.EntityIdsKey, out var entityIdsAttribute) == true)
            {
                // The value was joined with EntityIdsSeparator in FillMetadataProperties, so
                // splitting on the same separator gets the ids back, e.g. "id1 ,id2" gives two
                // Guids.
                var hierarchyNodeIds = ((string)entityIdsAttribute.Value).Split(TaskInstanceExtensions.EntityIdsSeparator)
                    .Select(Guid.Parse)
                    .ToArray();

                if (hierarchyNodeIds.Length > 0)
                {
                    var authorized = true;
                    foreach (Guid hierarchyNodeId in hierarchyNodeIds)
                    {
                        // The check stops at the first node that is not granted, so later nodes
                        // are not queried.
                        if (!await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.DataAdministration,
                                hierarchyNodeId))
                        {
                            authorized = false;
                            break;
                        }
                    }

                    if (authorized)
                    {
                        result.Add(taskInstance);
                    }
                }
            }
        }

        return result;
    }
}
