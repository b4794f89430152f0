// Stand-in for the missing platform: the runtime scheduler, which runs task workflows in the background.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Bus;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Hosting;

/// <summary>
/// Runs each workflow on the thread pool, keeping its progress and log, and publishes the task events on the bus.
/// Registered tasks run at start where they ask for it, then on their triggers.
/// </summary>
public class RuntimeScheduler : BackgroundService, IRuntimeScheduler, IScheduler
{
    private readonly List<TaskDefinition> definitions = [];
    private readonly IServiceProvider serviceProvider;
    private readonly IEnumerable<TaskRegistration> registrations;
    private readonly ITimeService timeService;
    private readonly ILogger<RuntimeScheduler> logger;
    private readonly CancellationToken stopping;
    private int lastId;

    public RuntimeScheduler(IServiceProvider serviceProvider, IEnumerable<TaskRegistration> registrations, ITimeService timeService, ILogger<RuntimeScheduler> logger, IHostApplicationLifetime lifetime)
    {
        this.serviceProvider = serviceProvider;
        this.registrations = registrations;
        this.timeService = timeService;
        this.logger = logger;
        stopping = lifetime.ApplicationStopping;
    }

    public ITaskInstance Run(IExecutionContext executionContext, LocalizableString name, Func<ITaskExecutionContext, ITaskWorkflow> factory, ManualTaskOptions options)
    {
        var definition = new TaskDefinition { UniqueId = Guid.NewGuid(), Name = name, MetadataAttributes = options.MetadataAttributes };
        lock (definitions)
        {
            definitions.Add(definition);
        }

        return Launch(definition, factory);
    }

    public IEnumerable<TaskDefinition> FindTasks(TaskCriteria criteria)
    {
        lock (definitions)
        {
            return definitions.ToList();
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var registered = registrations.Where(r => r.Options.Enable)
            .Select(r => (Registration: r, Definition: new TaskDefinition { UniqueId = r.Options.UniqueId, Name = r.Name, Triggers = r.Options.Triggers }))
            .ToList();
        lock (definitions)
        {
            definitions.AddRange(registered.Select(r => r.Definition));
        }

        await PublishAsync(new SchedulerStarted());
        registered.Where(r => r.Registration.Options.RunImmediatelyAfterStartup).ForEach(r => Start(r.Registration, r.Definition));
        while (!stoppingToken.IsCancellationRequested)
        {
            var now = timeService.GetCurrentUtcTime();
            var next = registered.Where(r => r.Definition.Triggers.OfType<ScheduledTaskTrigger>().Any())
                .Select(r => (r.Registration, r.Definition, Time: r.Definition.Triggers.OfType<ScheduledTaskTrigger>().Min(t => t.Period.GetNext(now, timeService.TimeZone))))
                .ToList();
            if (next.Count == 0)
            {
                return;
            }

            foreach (var task in next)
            {
                await PublishAsync(new TaskScheduled(task.Definition.UniqueId, task.Time, task.Definition.MetadataAttributes));
            }

            var due = next.Min(n => n.Time);
            await Task.Delay(due > now ? due - now : TimeSpan.Zero, stoppingToken);
            next.Where(n => n.Time == due).ForEach(n => Start(n.Registration, n.Definition));
        }
    }

    private void Start(TaskRegistration registration, TaskDefinition definition)
    {
        if (registration.Options.AllowConcurrentExecution || !definition.Instances.Any(i => i.Status is TaskInstanceStatus.Pending or TaskInstanceStatus.Running))
        {
            Launch(definition, registration.Factory);
        }
    }

    private TaskRun Launch(TaskDefinition definition, Func<ITaskExecutionContext, ITaskWorkflow> factory)
    {
        var run = new TaskRun(this, definition, Interlocked.Increment(ref lastId), timeService.GetCurrentUtcTime());
        lock (definitions)
        {
            definition.Instances.Add(run);
        }

        _ = Task.Run(() => RunAsync(run, factory));
        return run;
    }

    private async Task RunAsync(TaskRun run, Func<ITaskExecutionContext, ITaskWorkflow> factory)
    {
        try
        {
            await PublishAsync(run.Event<TaskCreated>());
            run.Status = TaskInstanceStatus.Running;
            var workflow = factory(run);
            if (workflow is IAsyncTaskWorkflow asyncWorkflow)
            {
                await asyncWorkflow.ExecuteAsync(run);
            }
            else
            {
                workflow.Execute(run);
            }

            run.Status = TaskInstanceStatus.Succeeded;
        }
        catch (Exception exception)
        {
            run.Status = stopping.IsCancellationRequested ? TaskInstanceStatus.Cancelled : TaskInstanceStatus.Failed;
            run.AddLog("ERROR: " + exception.GetBaseException().Message);
            logger.LogError(exception, "Task {TaskName} ({Id}) failed", run.Task.Name?.Value, run.Id);
        }

        run.EndTime = timeService.GetCurrentUtcTime();
        try
        {
            await PublishAsync(run.Event<TaskCompleted>());
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "The completion of task {Id} could not be published", run.Id);
        }
    }

    private Task PublishAsync<TEvent>(TEvent @event) => serviceProvider.GetRequiredService<IInternalEventBus>().PublishAndWaitAsync(@event, stopping);

    /// <summary>One run of a task: its live state, its progress reporter and the context its workflow gets.</summary>
    private sealed class TaskRun : ITaskInstance, ITaskExecutionContext, IProgress
    {
        private readonly RuntimeScheduler scheduler;
        private readonly List<TaskLogEntry> log = [];

        public TaskRun(RuntimeScheduler scheduler, TaskDefinition task, int id, DateTime startTime)
        {
            this.scheduler = scheduler;
            Task = task;
            Id = id;
            StartTime = startTime;
        }

        public int Id { get; }

        public TaskDefinition Task { get; }

        public TaskInstanceStatus Status { get; set; } = TaskInstanceStatus.Pending;

        public DateTime StartTime { get; }

        public DateTime? EndTime { get; set; }

        public TimeSpan? Duration => (EndTime ?? scheduler.timeService.GetCurrentUtcTime()) - StartTime;

        public decimal ProgressionValue { get; private set; }

        public IReadOnlyList<TaskLogEntry> Log
        {
            get
            {
                lock (log)
                {
                    return log.ToList();
                }
            }
        }

        public IProgress Progress => this;

        public CancellationToken CancellationToken => scheduler.stopping;

        public T GetService<T>() => scheduler.serviceProvider.GetService<T>();

        public void Report(decimal? value, string operation)
        {
            ProgressionValue = value ?? ProgressionValue;
            if (operation != null)
            {
                AddLog(operation);
            }

            scheduler.PublishAsync(Event<TaskProgressUpdated>()).GetAwaiter().GetResult();
        }

        public void AddLog(string message)
        {
            lock (log)
            {
                log.Add(new TaskLogEntry(scheduler.timeService.GetCurrentUtcTime(), message));
            }
        }

        public T Event<T>() where T : TaskEvent, new() => new()
        {
            Id = Id,
            TaskId = Task.UniqueId,
            Name = Task.Name?.Value,
            StartTime = StartTime,
            ProgressValue = ProgressionValue,
            Status = Status,
            Logs = Log.Select(l => l.Message).ToList(),
            Duration = Duration,
            EndTime = EndTime,
            Metadata = Task.MetadataAttributes
        };
    }
}

/// <summary>The state of a task run when one of its events was published.</summary>
public abstract record TaskEvent : ITaskInternalEvent
{
    public Dictionary<string, TaskMetaDataAttribute> Metadata { get; init; }

    public int Id { get; init; }

    public Guid TaskId { get; init; }

    public string Name { get; init; }

    public DateTime StartTime { get; init; }

    public decimal ProgressValue { get; init; }

    public TaskInstanceStatus Status { get; init; }

    public IEnumerable<string> Logs { get; init; }

    public TimeSpan? Duration { get; init; }

    public DateTime? EndTime { get; init; }
}

public sealed record TaskCreated : TaskEvent, ITaskCreated;

public sealed record TaskProgressUpdated : TaskEvent, ITaskProgressUpdated;

public sealed record TaskCompleted : TaskEvent, ITaskCompleted;

public sealed record TaskScheduled(Guid TaskId, DateTime NextScheduledDate, Dictionary<string, TaskMetaDataAttribute> Metadata) : ITaskScheduled;

public sealed record SchedulerStarted : ISchedulerStarted;

internal static class SchedulerStandInServiceCollectionExtensions
{
    public static IServiceCollection AddSchedulerStandIn(this IServiceCollection services) => services
        .AddSingleton<RuntimeScheduler>()
        .AddSingleton<IRuntimeScheduler>(sp => sp.GetRequiredService<RuntimeScheduler>())
        .AddSingleton<IScheduler>(sp => sp.GetRequiredService<RuntimeScheduler>())
        .AddHostedService(sp => sp.GetRequiredService<RuntimeScheduler>());
}
