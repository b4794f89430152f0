/*
 * Drives the data administration actions through ITimeSeriesDataAdministrationService and its HTTP
 * routes. Most tests call the service directly inside a DI scope signed in as a chosen user, which
 * skips the licence check that makes the routes answer 403. Each action returns task states. The
 * tests poll the task history with those ids until the background run is stored, and only then
 * inspect the samples, the series info and the audit entries.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.Web.API.Dat;
using Lordetro.Em2s.Application.Web.API.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Tests;

/// <summary>
/// Calls to the service behind the licence check as a signed-in user, and the wait for the end of a background task.
/// </summary>
internal static class DataAdministration
{
    /// <summary>
    /// Fixed UTC midnight from which every period here is offset, so expected timestamps read as
    /// Day plus hours or days.
    /// </summary>
    public static readonly DateTime Day = new(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Resolves the service from a fresh scope signed in as the given user, so scoped services see
    /// that user; the call is awaited inside the using so the scope outlives the whole call.
    /// </summary>
    public static async Task<T> AsUser<T>(this TestHost host, string user, Func<ITimeSeriesDataAdministrationService, Task<T>> call)
    {
        using var scope = host.Services.CreateScope();
        return await call(scope.SignedIn(user).GetRequiredService<ITimeSeriesDataAdministrationService>());
    }

    /// <summary>
    /// Builds the request body shared by all actions; a null end leaves the period open, which the
    /// delete-all case uses.
    /// </summary>
    public static ActionQuery Query(Guid node, DateTime start, DateTime? end, params Guid[] entities) =>
        new() { RequestEntityNodeId = node, StartTime = start, EndTime = end, Entities = entities };

    /// <summary>The history of the task run, once its completion has been stored (polled for at most 20 s).</summary>
    public static async Task<TaskHistory> EndedAsync(this TestHost host, int id)
    {
        // The returned task state only identifies the run, and the run itself happens in the
        // background, so tests wait here for its history entry before reading any samples.
        var repository = host.Services.GetRequiredService<ITasksHistoryRepository>();
        for (var attempt = 0; attempt < 1000; attempt++)
        {
            // Re-reads every history with empty criteria on each attempt and picks the run by id;
            // SingleOrDefault throws if two entries share that id.
            var ended = (await repository.QueryTasksHistoriesAsync(new TasksHistoryQueryCriteria())).SingleOrDefault(h => h.Id == id);
            if (ended != null)
            {
                return ended;
            }

            // 1000 attempts with 20 ms between them give the 20 s bound, plus the time of the
            // queries themselves.
            await Task.Delay(20);
        }

        throw new TimeoutException($"Task {id} did not end.");
    }

    /// <summary>
    /// Reads the series straight from the entity store; the cast throws InvalidCastException if the
    /// id names anything but a ScalarTimeSeries.
    /// </summary>
    public static ScalarTimeSeries Series(this TestHost host, Guid id) => (ScalarTimeSeries)host.Services.GetRequiredService<IEntityStore>().GetEntity(id);

    /// <summary>
    /// Materialises the samples of the interval as a list. Both ends are included, as the
    /// acquisition test shows: 14 days of hourly samples give 14 × 24 + 1 = 337.
    /// </summary>
    public static async Task<List<DataSample<double>>> SamplesAsync(this TestHost host, Guid id, DateTime start, DateTime end) =>
        (await host.Series(id).GetDataSamplesAsync(new IntervalTimeSeriesQuery(start, end))).ToList();

    /// <summary>
    /// Counts only entries under this action key; delete, acquire, compute and the combined action
    /// all log under it, as the count checks below show.
    /// </summary>
    public static async Task<IReadOnlyList<AuditLogEntry>> AuditAsync(this TestHost host) =>
        await host.Services.GetRequiredService<IAuditLogService>().GetLogsAsync(new AuditLogQuery { ActionKey = "DataReacquisitionAndRecomputationAction" });
}

/// <summary>
/// One TestHost is shared by every test in the class, so later tests see the samples, locks and
/// audit entries that earlier ones left. Audit checks therefore compare against a count read first
/// or look at the newest entry.
/// </summary>
public class DataAdministrationTests : IClassFixture<TestHost>
{
    private readonly TestHost host;

    public DataAdministrationTests(TestHost host) => this.host = host;

    private static DateTime Day => DataAdministration.Day;

    [Fact]
    public async Task The_routes_answer_403_while_the_licence_is_refused()
    {
        // Even the admin gets 403 here: the route applies the licence check that AsUser bypasses,
        // so the refusal does not depend on the user's rights.
        var admin = host.ClientFor(TestHost.Admin);
        var query = DataAdministration.Query(TestHost.NorthPlant, Day, Day.AddDays(1), TestHost.PumpAFlow);
        // Every write route is tried with the same body, and none may reach the service.
        foreach (var action in new[] { "perform-delete", "perform-acquire", "perform-compute", "perform-acquireandcompute" })
        {
            Assert.Equal(HttpStatusCode.Forbidden, (await admin.PostAsJsonAsync("api/em2s.platform/DataAdministration/" + action, query)).StatusCode);
        }

        // The read route for series info is gated the same way.
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.GetAsync($"api/em2s.platform/DataAdministration/timeSeries?entityId={TestHost.NorthPlant}")).StatusCode);
    }

    [Fact]
    public async Task Delete_removes_the_samples_of_the_period_or_all_of_them_and_is_audited()
    {
        var audited = (await host.AuditAsync()).Count;
        // Deletes the PumpAPressure samples in [Day+1h, Day+2h]; afterwards the only sample left
        // in that day is the one at Day, before the period.
        var period = await host.AsUser(TestHost.Supervisor, s => s.DeleteTimeSeriesDataAsync(DataAdministration.Query(TestHost.NorthPlant, Day.AddHours(1), Day.AddHours(2), TestHost.PumpAPressure)));
        Assert.Equal(TaskInstanceStatus.Succeeded, (await host.EndedAsync(period.TaskInstanceStates.Single().Id)).Status);
        Assert.Equal([Day], (await host.SamplesAsync(TestHost.PumpAPressure, Day, Day.AddDays(1))).Select(s => s.Time));

        var all = DataAdministration.Query(TestHost.NorthPlant, Day.AddHours(1), null, TestHost.PumpAPressure);
        // With DeleteAllDataSamples the period is ignored. Even the Day sample, before the start
        // Day+1h, goes, as the MinValue to MaxValue read below shows.
        all.DeleteAllDataSamples = true;
        var result = await host.AsUser(TestHost.Supervisor, s => s.DeleteTimeSeriesDataAsync(all));
        await host.EndedAsync(result.TaskInstanceStates.Single().Id);
        Assert.Empty(await host.SamplesAsync(TestHost.PumpAPressure, DateTime.MinValue, DateTime.MaxValue));
        // One audit entry per delete call, two in all.
        Assert.Equal(audited + 2, (await host.AuditAsync()).Count);
    }

    [Fact]
    public async Task Acquire_reads_the_connector_in_steps_and_is_audited()
    {
        var start = Day.AddDays(9);
        var end = start.AddDays(14);
        // Two series are requested, but only PumpAFlow gains samples in the window; PumpAPressure
        // stays empty.
        var result = await host.AsUser(TestHost.Admin, s => s.AcquireAsync(DataAdministration.Query(TestHost.NorthPlant, start, end, TestHost.PumpAFlow, TestHost.PumpAPressure)));

        Assert.True(result.IsAuthorized);
        Assert.Equal(TaskInstanceStatus.Succeeded, (await host.EndedAsync(result.TaskInstanceStates.Single().Id)).Status);
        var acquired = await host.SamplesAsync(TestHost.PumpAFlow, start, end);
        // Hourly timestamps from start to end inclusive: 14 × 24 + 1 = 337 samples.
        Assert.Equal(Enumerable.Range(0, 14 * 24 + 1).Select(h => start.AddHours(h)), acquired.Select(s => s.Time));
        Assert.Empty(await host.SamplesAsync(TestHost.PumpAPressure, start, end));
        var info = await host.AsUser(TestHost.Admin, s => s.GetTimeSeriesAsync(TestHost.PumpAFlow));
        // The series info records the acquisition source and sets LastUpdate to the end of the
        // requested period.
        Assert.Equal(("Acquisition", "Modbus Connector", end), (info.Single().SourceType, info.Single().Source, info.Single().LastUpdate));
        // The test relies on the newest entry coming last.
        var audit = (await host.AuditAsync()).Last();
        Assert.Equal(TestHost.Admin, audit.UserName);
        // For this two-series request, the first audit argument is checked as "2".
        Assert.Equal("2", audit.Arguments[0]);
    }

    [Fact]
    public async Task Compute_recomputes_every_slice_to_the_end_of_the_period()
    {
        // Stores PumpBFlow samples at Day+19 and Day+26, so the recomputation has input late in
        // the period.
        await host.Series(TestHost.PumpBFlow).SaveDataSamplesAsync([new DataSample<double> { Time = Day.AddDays(19), Value = 4 }, new DataSample<double> { Time = Day.AddDays(26), Value = 5 }]);

        var result = await host.AsUser(TestHost.Supervisor, s => s.ComputeAsync(DataAdministration.Query(TestHost.PumpB, Day, Day.AddDays(27), TestHost.PumpBPower)));

        Assert.Equal(TaskInstanceStatus.Succeeded, (await host.EndedAsync(result.TaskInstanceStates.Single().Id)).Status);
        var power = await host.SamplesAsync(TestHost.PumpBPower, Day, Day.AddDays(27));
        // Six values are expected. The last two, 8 and 10, track the flow values 4 and 5 saved
        // above, which shows that slices up to the period's end were recomputed.
        Assert.Equal([16, 17, 18, 19, 8, 10], power.Select(s => s.Value));
        // Info for a node lists all its series, so the power series is picked by id.
        var info = (await host.AsUser(TestHost.Supervisor, s => s.GetTimeSeriesAsync(TestHost.PumpB))).Single(i => i.Id == TestHost.PumpBPower);
        Assert.Equal(("Computation", "Linear combination"), (info.SourceType, info.Source));
        Assert.NotNull(info.LastUpdate);
        // Compute is audited under the caller's name.
        Assert.Equal(TestHost.Supervisor, (await host.AuditAsync()).Last().UserName);
    }

    [Fact]
    public async Task Acquire_and_compute_runs_both_tasks()
    {
        // A start well after Day keeps this window apart from the other windows of the class.
        var start = new DateTime(2027, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var audited = (await host.AuditAsync()).Count;

        var result = await host.AsUser(TestHost.Admin, s => s.AcquireAndComputeAsync(DataAdministration.Query(TestHost.PumpB, start, start.AddDays(2), TestHost.PumpBFlow, TestHost.PumpBPower)));

        // The combined action returns one task state per task.
        Assert.Equal(2, result.TaskInstanceStates.Count());
        foreach (var state in result.TaskInstanceStates)
        {
            Assert.Equal(TaskInstanceStatus.Succeeded, (await host.EndedAsync(state.Id)).Status);
        }

        // Two days of hourly samples with both ends included: 2 × 24 + 1 = 49.
        Assert.Equal(49, (await host.SamplesAsync(TestHost.PumpBFlow, start, start.AddDays(2))).Count);
        // Despite running two tasks, the combined call adds a single audit entry.
        Assert.Equal(audited + 1, (await host.AuditAsync()).Count);
    }

    [Fact]
    public async Task Time_series_info_gives_the_dates_and_the_source_of_each_series_under_the_node()
    {
        // Locks ValveCPosition at Day+1h so LockedDate has a value to report.
        await host.Series(TestHost.ValveCPosition).LockDataSamplesAsync(Day.AddHours(1));

        var info = await host.AsUser(TestHost.Admin, s => s.GetTimeSeriesAsync(TestHost.SouthPlant));

        // SouthPlant holds a single series, so Single() fails if another one appears.
        var valve = info.Single();
        Assert.Equal(("Valve C Position", "Valve C", "Acquisition"), (valve.Name, valve.ParentName, valve.SourceType));
        // The first and last sample dates span Day to Day+2h, and the lock date is reported
        // separately.
        Assert.Equal((Day, Day.AddHours(2), Day.AddHours(1)), (valve.FirstDate.Value, valve.LastDate.Value, valve.LockedDate.Value));
    }

    [Fact]
    public async Task A_user_without_DataAdministration_on_a_requested_node_is_refused_and_not_audited()
    {
        var audited = (await host.AuditAsync()).Count;

        // The request is on NorthPlant but also names ValveCPosition, which sits under SouthPlant.
        // One series the supervisor may not administer refuses the whole request, and no task
        // starts.
        var partly = await host.AsUser(TestHost.Supervisor, s => s.AcquireAsync(DataAdministration.Query(TestHost.NorthPlant, Day, Day.AddDays(1), TestHost.PumpAFlow, TestHost.ValveCPosition)));
        // The operator's delete on SouthPlant is refused as well.
        var viewer = await host.AsUser(TestHost.Operator, s => s.DeleteTimeSeriesDataAsync(DataAdministration.Query(TestHost.SouthPlant, Day, Day.AddDays(1), TestHost.ValveCPosition)));

        Assert.False(partly.IsAuthorized);
        Assert.False(viewer.IsAuthorized);
        Assert.Empty(partly.TaskInstanceStates);
        // Refused requests leave no audit entry.
        Assert.Equal(audited, (await host.AuditAsync()).Count);
        // The valve's three samples in the day are still there, so the refused delete removed
        // nothing.
        Assert.Equal(3, (await host.SamplesAsync(TestHost.ValveCPosition, Day, Day.AddDays(1))).Count);
    }

    [Fact]
    public async Task An_end_date_before_the_start_date_is_refused()
    {
        // Period validation surfaces as an exception from the service, not as IsAuthorized false.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => host.AsUser(TestHost.Admin, s => s.ComputeAsync(DataAdministration.Query(TestHost.PumpB, Day.AddDays(1), Day, TestHost.PumpBPower))));

        Assert.Equal("The end date cannot be before the start date.", error.Message);
    }

    [Fact]
    public async Task Workspace_nodes_get_no_data_administration_tag_while_the_licence_is_refused()
    {
        // Lists PumpB's children in the Workspace hierarchy over HTTP, where the licence check
        // applies.
        var response = await host.ClientFor(TestHost.Admin).PostAsJsonAsync("api/em2s.platform/Hierarchy/getChildren", new { hierarchyName = "Workspace", parentNodeId = TestHost.PumpB });

        var nodes = await response.Content.ReadFromJsonAsync<JsonArray>();
        Assert.Equal(2, nodes.Count);
        // Two children come back, and no tag on either contains "data-administration".
        Assert.DoesNotContain(nodes.SelectMany(n => n["tags"].AsArray()), t => ((string)t).Contains("data-administration"));
    }
}
