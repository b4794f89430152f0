// Stand-in for the missing platform: the task model of the runtime scheduler.
using Microsoft.Extensions.Logging;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.Execution;

public interface ITaskExecutionContext
{
    IProgress Progress { get; }

    CancellationToken CancellationToken { get; }

    T GetService<T>();
}

public interface ITaskWorkflow
{
    void Execute(ITaskExecutionContext context);
}

public interface IAsyncTaskWorkflow : ITaskWorkflow
{
    Task ExecuteAsync(ITaskExecutionContext context);
}

public class ComputeResults
{
    public ComputeResults(TimeSeriesBase timeSeries, FiniteIntervalTime interval)
    {
        TimeSeries = timeSeries;
        Interval = interval;
    }

    public TimeSeriesBase TimeSeries { get; }

    public FiniteIntervalTime Interval { get; }
}

public interface IComputeDispatcher : IDisposable
{
    void AppendObservedCompute(DateTime startTime, DateTime endTime, TimeSeriesBase timeSeries);

    ComputeResults[] Flush();
}

public interface IExecutionContext
{
    IComputeDispatcher StartComputeSession(ILogger logger, bool deletePreviousDataSamples = false);

    T GetService<T>();
}

public class TimeSeriesComputeInterval
{
    public TimeSeriesComputeInterval(TimeSeriesBase timeSeries, FiniteIntervalTime interval)
    {
        TimeSeries = timeSeries;
        Interval = interval;
    }

    public TimeSeriesBase TimeSeries { get; }

    public FiniteIntervalTime Interval { get; }
}

public enum TaskInstanceStatus
{
    Scheduled,
    Pending,
    Running,
    Succeeded,
    Failed,
    Cancelled
}

public enum TaskPriority
{
    Low,
    Normal,
    High
}

public class TaskMetaDataAttribute
{
    public TaskMetaDataAttribute(LocalizableString label, object value)
    {
        Label = label;
        Value = value;
    }

    public LocalizableString Label { get; }

    public object Value { get; }
}

public class TaskLogEntry
{
    public TaskLogEntry(DateTime time, string message)
    {
        Time = time;
        Message = message;
    }

    public DateTime Time { get; }

    public string Message { get; }
}

public interface ITaskInstance
{
    int Id { get; }

    TaskDefinition Task { get; }

    TaskInstanceStatus Status { get; }

    DateTime StartTime { get; }

    DateTime? EndTime { get; }

    TimeSpan? Duration { get; }

    decimal ProgressionValue { get; }

    IReadOnlyList<TaskLogEntry> Log { get; }
}

public class TaskInstanceState
{
    public TaskInstanceState(ITaskInstance instance)
    {
        Id = instance.Id;
        Status = instance.Status;
        StartTime = instance.StartTime;
        ProgressionValue = instance.ProgressionValue;
        Log = instance.Log.ToList();
    }

    public int Id { get; }

    public TaskInstanceStatus Status { get; }

    public DateTime StartTime { get; }

    public decimal ProgressionValue { get; }

    public IReadOnlyList<TaskLogEntry> Log { get; }
}

public abstract class TaskTrigger
{
}

public abstract class RecurringPeriod
{
    public abstract DateTime GetNext(DateTime referenceTime, TimeZoneInfo timeZone);
}

/// <summary>Every day at midnight in the given time zone.</summary>
public class DailyRecurringPeriod : RecurringPeriod
{
    public override DateTime GetNext(DateTime referenceTime, TimeZoneInfo timeZone)
    {
        var local = TimeZoneInfo.ConvertTimeFromUtc(referenceTime, timeZone);
        return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local.Date.AddDays(1), DateTimeKind.Unspecified), timeZone);
    }
}

public class ScheduledTaskTrigger : TaskTrigger
{
    public ScheduledTaskTrigger(RecurringPeriod period) => Period = period;

    public RecurringPeriod Period { get; }
}

public class TaskDefinition
{
    public Guid UniqueId { get; init; }

    public LocalizableString Name { get; init; }

    public Dictionary<string, TaskMetaDataAttribute> MetadataAttributes { get; init; } = [];

    public IList<ITaskInstance> Instances { get; } = [];

    public IList<TaskTrigger> Triggers { get; init; } = [];
}

public class TaskCriteria
{
}

public interface IScheduler
{
    IEnumerable<TaskDefinition> FindTasks(TaskCriteria criteria);
}

public class ManualTaskOptions
{
    public ManualTaskOptions(bool allowParallelExecution) => AllowParallelExecution = allowParallelExecution;

    public bool AllowParallelExecution { get; }

    public Dictionary<string, TaskMetaDataAttribute> MetadataAttributes { get; } = [];

    public void AddMetadataAttribute(string key, object value) => MetadataAttributes[key] = new TaskMetaDataAttribute(LocalizableString.FromString(key), value);

    public void AddMetadataAttribute(string key, LocalizableString label, object value) => MetadataAttributes[key] = new TaskMetaDataAttribute(label, value);
}

public abstract class PeriodConfiguration
{
    public abstract RecurringPeriod Build();
}

public class DailyRecurringPeriodConfiguration : PeriodConfiguration
{
    public override RecurringPeriod Build() => new DailyRecurringPeriod();
}

public class ScheduledTaskTriggerConfiguration
{
    public PeriodConfiguration Period { get; set; }
}

public class ScheduledTaskOptions
{
    public Guid UniqueId { get; private set; } = Guid.NewGuid();

    public bool Enable { get; set; } = true;

    public IList<TaskTrigger> Triggers { get; } = [];

    public bool AllowConcurrentExecution { get; set; }

    public bool RunImmediatelyAfterStartup { get; set; }

    public TaskPriority Priority { get; set; } = TaskPriority.Normal;

    public ScheduledTaskOptions WithUniqueId(Guid id)
    {
        UniqueId = id;
        return this;
    }
}

public class SchedulerConfiguration
{
    public bool Enable { get; set; }

    public List<ScheduledTaskTriggerConfiguration> Triggers { get; } = [];

    public ScheduledTaskOptions BuildOptions()
    {
        var options = new ScheduledTaskOptions { Enable = Enable };
        foreach (var trigger in Triggers)
        {
            options.Triggers.Add(new ScheduledTaskTrigger(trigger.Period.Build()));
        }

        return options;
    }
}

public class TaskRegistration
{
    public LocalizableString Name { get; init; }

    public Func<ITaskExecutionContext, ITaskWorkflow> Factory { get; init; }

    public ScheduledTaskOptions Options { get; init; }
}

public class TaskRegistrationContext
{
    public List<TaskRegistration> Registrations { get; } = [];

    public void RegisterTask(LocalizableString name, Func<ITaskExecutionContext, ITaskWorkflow> factory, ScheduledTaskOptions options) =>
        Registrations.Add(new TaskRegistration { Name = name, Factory = factory, Options = options });
}

public interface IBaseTaskEvent
{
    Dictionary<string, TaskMetaDataAttribute> Metadata { get; }
}

public interface ITaskInternalEvent : IBaseTaskEvent
{
    int Id { get; }

    Guid TaskId { get; }

    string Name { get; }

    DateTime StartTime { get; }

    decimal ProgressValue { get; }

    TaskInstanceStatus Status { get; }

    IEnumerable<string> Logs { get; }
}

public interface ITaskCreated : ITaskInternalEvent
{
}

public interface ITaskProgressUpdated : ITaskInternalEvent
{
    TimeSpan? Duration { get; }
}

public interface ITaskCompleted : ITaskInternalEvent
{
    TimeSpan? Duration { get; }

    DateTime? EndTime { get; }
}

public interface ITaskScheduled : IBaseTaskEvent
{
    Guid TaskId { get; }

    DateTime NextScheduledDate { get; }
}

public interface ISchedulerStarted
{
}
