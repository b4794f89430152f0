/*
 * Wires task history into runtime startup: a singleton in-memory history repository, a transient
 * task service, options bound from configuration, message bus handlers and a daily scheduled purge
 * task. TasksHistoryEventHandler handles only task completion. TaskEventHubGateway handles task
 * creation, progress, completion and scheduling, as well as scheduler start events.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.MessageBus;
using Lordetro.Em2s.Application.Scheduler;

namespace Lordetro.Em2s.Application.Web.API.Tasks
{
    static class TasksHistorySetupExtensions
    {
        /// <summary>
        /// A fixed id, so the purge task keeps the same identity across restarts.
        /// </summary>
        static readonly System.Guid TaskHistoryPurgeTaskId = new("DC11995B-9B10-4AA0-89A7-F63487D14619");
        
        /// <summary>
        /// Registers the task history service.
        /// </summary>
        /// <param name="context">The em2s initialization context.</param>
        /// <returns>The initialization context.</returns>
        public static RuntimeInitializationContext RegisterTasksHistory(this RuntimeInitializationContext context)
        {
            // The repository is in memory and registered as a singleton, so history is shared by
            // all task service instances and is lost when the process stops.
            context.Services.AddSingleton<ITasksHistoryRepository, InMemoryTasksHistoryRepository>();
            context.Services.AddTransient<ITaskService, TaskService>();
            context.Services
                .Configure<TasksHistoryOptions>(
                    context.Configuration.GetSection(TasksHistoryOptions.Key));

            context
                .Features
                .MessageBus(
                opt =>
                {
                    // Completion events go to both handlers.
                    opt.RegisterInternalEventHandler<TasksHistoryEventHandler, ITaskCompleted>()
                        .RegisterInternalEventHandler<TaskEventHubGateway, ITaskCreated>()
                        .RegisterInternalEventHandler<TaskEventHubGateway, ITaskProgressUpdated>()
                        .RegisterInternalEventHandler<TaskEventHubGateway, ITaskCompleted>()
                        .RegisterInternalEventHandler<TaskEventHubGateway, ITaskScheduled>()
                        .RegisterInternalEventHandler<TaskEventHubGateway, ISchedulerStarted>();
                });
            
            context.Features.Scheduler(options => options.RegisterTasks(taskContext => RegisterHistoryPurgeTask(taskContext)));

            return context;
        }

        static void RegisterHistoryPurgeTask(TaskRegistrationContext context)
        {
            LocalizableString taskName = LocalizableString.FromResource(typeof(TasksHistoryUIResources), nameof(TasksHistoryUIResources.TasksHistoryPurgeTaskName));
            // Options are built from a configuration object with one enabled trigger on a daily
            // recurring period that keeps its default settings.
            ScheduledTaskOptions options = new SchedulerConfiguration
                {
                    Enable = true,
                    Triggers =
                    {
                        new ScheduledTaskTriggerConfiguration 
                        { 
                            Period = new DailyRecurringPeriodConfiguration()
                        }
                    }
                }
                .BuildOptions();
            options.WithUniqueId(TaskHistoryPurgeTaskId);

            //If the task is too long to run, do not run simultaneous instances.
            options.AllowConcurrentExecution = false;

            // The purge also runs once at startup instead of waiting for the first daily trigger.
            options.RunImmediatelyAfterStartup = true;
            options.Priority = TaskPriority.Low;

            // The factory creates a new TasksHistoryPurgeTask each time it is invoked.
            context.RegisterTask(taskName, _ => new TasksHistoryPurgeTask(), options);
        }
    }
}
