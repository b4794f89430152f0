/*
 * Checks the task API, the task hub and the history purge against the host's runtime scheduler.
 * Deletions of time-series data started through DeleteAsync, and held manual runs started through
 * Run, produce real task instances. The tests then read those instances back through the HTTP
 * list, SignalR events or the history repository. Until polls for asynchronous state for up to
 * about ten seconds (500 × 20 ms).
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Hosting;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Web.API.Tasks;
using Lordetro.Em2s.Bus;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Tests;

/// <summary>
/// xUnit never runs tests of the same collection in parallel with each other.
/// </summary>
[Collection("Task hub")]
public class TaskTests : IClassFixture<TestHost>
{
    private static readonly Guid PurgeTaskId = new("DC11995B-9B10-4AA0-89A7-F63487D14619");
    private readonly TestHost host;

    public TaskTests(TestHost host) => this.host = host;

    private static DateTime Day => DataAdministration.Day;

    /// <summary>
    /// Checks the condition before every wait and once more at the end, so the final assertion
    /// reports the last state if the limit is reached.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var attempt = 0; attempt < 500 && !condition(); attempt++)
        {
            await Task.Delay(20);
        }

        Assert.True(condition());
    }

    /// <summary>Starts the deletion of the series' samples from the second day on (no end date), and gives the task id.</summary>
    private async Task<int> DeleteAsync(string user, Guid node, Guid series) =>
        (await host.AsUser(user, s => s.DeleteTimeSeriesDataAsync(DataAdministration.Query(node, Day.AddDays(1), null, series)))).TaskInstanceStates.Single().Id;

    /// <summary>
    /// Runs a manual task directly on the runtime scheduler within the host's execution context,
    /// bypassing the HTTP API.
    /// </summary>
    private ITaskInstance Run(LocalizableString name, Func<ITaskExecutionContext, ITaskWorkflow> factory, ManualTaskOptions options = null) =>
        host.Services.GetRequiredService<IRuntimeScheduler>().Run(host.Services.GetRequiredService<IExecutionContext>(), name, factory, options ?? new ManualTaskOptions(true));

    [Fact]
    public async Task Tasks_list_the_ended_scheduled_and_running_tasks_the_user_may_see()
    {
        var since = DateTime.UtcNow;
        var north = await DeleteAsync(TestHost.Supervisor, TestHost.NorthPlant, TestHost.PumpBFlow);
        var south = await DeleteAsync(TestHost.Admin, TestHost.SouthPlant, TestHost.ValveCPosition);
        await host.EndedAsync(north);
        await host.EndedAsync(south);
        var release = new ManualResetEventSlim();
        var options = new ManualTaskOptions(true);
        // A null metadata value and a list that contains null are set here to check how the task
        // list renders them.
        options.MetadataAttributes["Note"] = null;
        options.AddMetadataAttribute("Ids", new object[] { null, "a" });
        var running = Run(LocalizableString.FromString("Held"), _ => new HeldWorkflow(release), options);
        try
        {
            await Until(() => running.Status == TaskInstanceStatus.Running);
            // An earlier run of the same task, in history, leaves the current run listed.
            await host.Services.GetRequiredService<ITasksHistoryRepository>().SaveTaskHistoryAsync(new TaskHistory { Id = -3, TaskId = running.Task.UniqueId, Name = "Held", StartTime = since, EndTime = since, Status = TaskInstanceStatus.Succeeded });
            async Task<JsonArray> Tasks(string user, DateTime end) =>
                await host.ClientFor(user).GetFromJsonAsync<JsonArray>($"api/em2s.platform/Task?startTime={since:O}&endTime={end:O}");

            var admin = await Tasks(TestHost.Admin, DateTime.UtcNow.AddDays(2));
            var supervisor = await Tasks(TestHost.Supervisor, DateTime.UtcNow.AddDays(2));
            // With end equal to the start, the ended deletions fall outside the range, but the
            // still-running task is listed.
            var beforeTheEnds = await Tasks(TestHost.Admin, since);

            var ended = admin.Single(t => (int)t["id"] == north);
            Assert.Equal(((int)TaskInstanceStatus.Succeeded, "Delete", TestHost.Supervisor), ((int)ended["status"], (string)ended["name"], (string)ended["launcher"]));
            // The deletion was started with no end date, so its PeriodEndTime attribute value is
            // null.
            Assert.Null(ended["taskAttributes"]["PeriodEndTime"]["value"]);
            Assert.Contains(admin, t => (int)t["id"] == south);
            var held = admin.Single(t => (int)t["id"] == running.Id);
            // The test expects the null element of Ids to appear as a space in the comma-joined
            // value, and the null Note to stay null.
            Assert.Equal(((int)TaskInstanceStatus.Running, " ,a", null), ((int)held["status"], (string)held["taskAttributes"]["Ids"]["value"], (string)held["taskAttributes"]["Note"]["value"]));
            Assert.Contains(admin, t => (Guid)t["taskId"] == PurgeTaskId && (int)t["status"] == (int)TaskInstanceStatus.Scheduled && (DateTime)t["startTime"] > DateTime.UtcNow);
            // The supervisor sees only the task they launched, not the admin's or the scheduled
            // ones.
            Assert.Equal([north], supervisor.Select(t => (int)t["id"]));
            Assert.DoesNotContain(beforeTheEnds, t => (int)t["id"] == north);
            Assert.Contains(beforeTheEnds, t => (int)t["id"] == running.Id);
            Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientFor(TestHost.Operator).GetAsync($"api/em2s.platform/Task?startTime={since:O}&endTime={since:O}")).StatusCode);
        }
        finally
        {
            // Releases the held workflow even when an assertion fails, so that it does not stay
            // running in the shared host.
            release.Set();
        }
    }

    [Fact]
    public async Task The_task_hub_sends_each_user_the_events_they_may_see()
    {
        var connections = new Dictionary<string, (HubConnection Connection, List<(string Method, JsonElement Payload)> Received)>();
        try
        {
            foreach (var user in new[] { TestHost.Admin, TestHost.Supervisor, TestHost.Operator })
            {
                connections[user] = await ConnectAsync(user);
            }

            // A second connection of the same user, closed, leaves the first one receiving the events.
            await (await ConnectAsync(TestHost.Admin)).Item1.DisposeAsync();
            await Task.Delay(500);

            // Copies the list under the same lock the handlers use, since events arrive on other
            // threads.
            List<(string Method, JsonElement Payload)> Received(string user)
            {
                lock (connections[user].Received)
                {
                    return connections[user].Received.ToList();
                }
            }

            var id = await DeleteAsync(TestHost.Supervisor, TestHost.NorthPlant, TestHost.PumpAFlow);
            string[] taskEvents = ["OnTaskCreatedEvent", "OnTaskProgressUpdatedEvent", "OnTaskCompletedEvent"];
            // Waits until both the admin and the supervisor have received created, progress and
            // completed events for this task id.
            await Until(() => new[] { TestHost.Admin, TestHost.Supervisor }.All(u => taskEvents.All(m => Received(u).Any(e => e.Method == m && e.Payload.GetProperty("id").GetInt32() == id))));

            var bus = host.Services.GetRequiredService<IInternalEventBus>();
            // The scheduled event for the purge task reaches only the admin, and the
            // scheduler-started event reaches every user.
            await bus.PublishAndWaitAsync<ITaskScheduled>(new TaskScheduled(PurgeTaskId, Day, []));
            await bus.PublishAndWaitAsync<ISchedulerStarted>(new SchedulerStarted());
            await Until(() => connections.Keys.All(u => Received(u).Any(e => e.Method == "OnSchedulerStartedEvent")));

            var scheduled = Received(TestHost.Admin).Single(e => e.Method == "OnTaskScheduledEvent").Payload;
            Assert.Equal(PurgeTaskId, scheduled.GetProperty("taskId").GetGuid());
            Assert.DoesNotContain(Received(TestHost.Supervisor), e => e.Method == "OnTaskScheduledEvent");
            // The operator gets no task events at all, only the scheduler start.
            Assert.Equal(["OnSchedulerStartedEvent"], Received(TestHost.Operator).Select(e => e.Method));
        }
        finally
        {
            // Disposes every connection that opened, even when an assertion fails.
            foreach (var (connection, _) in connections.Values)
            {
                await connection.DisposeAsync();
            }
        }
    }

    [Fact]
    public async Task Tasks_without_dates_list_the_ended_runs_beside_the_scheduled_ones()
    {
        var repository = host.Services.GetRequiredService<ITasksHistoryRepository>();
        // The purge runs at start, so its history row appears once that run ends; .Result blocks
        // inside the polling lambda.
        await Until(() => repository.QueryTasksHistoriesAsync(new TasksHistoryQueryCriteria()).Result.Any(h => h.TaskId == PurgeTaskId));

        // Without startTime and endTime the list holds both the ended purge run and its next
        // scheduled run.
        var tasks = await host.ClientFor(TestHost.Admin).GetFromJsonAsync<JsonArray>("api/em2s.platform/Task");

        Assert.Contains(tasks, t => (Guid)t["taskId"] == PurgeTaskId && (int)t["status"] == (int)TaskInstanceStatus.Succeeded);
        Assert.Contains(tasks, t => (Guid)t["taskId"] == PurgeTaskId && (int)t["status"] == (int)TaskInstanceStatus.Scheduled);
    }

    [Fact]
    public async Task The_purge_runs_at_start_and_removes_the_histories_older_than_the_retention()
    {
        var repository = host.Services.GetRequiredService<ITasksHistoryRepository>();
        await Until(() => repository.QueryTasksHistoriesAsync(new TasksHistoryQueryCriteria()).Result.Any(h => h.TaskId == PurgeTaskId));
        var now = DateTime.UtcNow;
        // The two rows, 31 and 29 days old, straddle the retention: only the older one is removed.
        await repository.SaveTaskHistoryAsync(new TaskHistory { Id = -1, TaskId = Guid.NewGuid(), StartTime = now.AddDays(-31), EndTime = now.AddDays(-31) });
        await repository.SaveTaskHistoryAsync(new TaskHistory { Id = -2, TaskId = Guid.NewGuid(), StartTime = now.AddDays(-29), EndTime = now.AddDays(-29) });

        var purge = host.Services.GetServices<TaskRegistration>().Single(r => r.Options.UniqueId == PurgeTaskId);
        // Runs the registered purge directly with its own name and factory, and waits for it to
        // end.
        await host.EndedAsync(Run(purge.Name, purge.Factory).Id);

        var ids = (await repository.QueryTasksHistoriesAsync(new TasksHistoryQueryCriteria())).Select(h => h.Id).ToList();
        Assert.DoesNotContain(-1, ids);
        Assert.Contains(-2, ids);
    }

    /// <summary>
    /// Registers a handler for each of the five hub methods before StartAsync, so that no event
    /// sent right after connecting is missed.
    /// </summary>
    private async Task<(HubConnection, List<(string Method, JsonElement Payload)>)> ConnectAsync(string user)
    {
        var received = new List<(string Method, JsonElement Payload)>();
        var connection = host.HubFor(user, "hubs/em2s.task");
        foreach (var method in new[] { "OnTaskCreatedEvent", "OnTaskProgressUpdatedEvent", "OnTaskCompletedEvent", "OnTaskScheduledEvent", "OnSchedulerStartedEvent" })
        {
            connection.On<JsonElement>(method, payload =>
            {
                lock (received)
                {
                    received.Add((method, payload));
                }
            });
        }

        await connection.StartAsync();
        return (connection, received);
    }

    /// <summary>A workflow that runs until it is released.</summary>
    private sealed class HeldWorkflow(ManualResetEventSlim release) : ITaskWorkflow
    {
        /// <summary>
        /// Blocks the task thread until released. If the task is cancelled first, Wait throws
        /// OperationCanceledException.
        /// </summary>
        public void Execute(ITaskExecutionContext context) => release.Wait(context.CancellationToken);
    }
}
