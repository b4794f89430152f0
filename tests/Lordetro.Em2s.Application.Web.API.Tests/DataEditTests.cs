/*
 * Tests the data edit service as a signed-in supervisor. It covers reading scalar samples with
 * their comments, lock date and read-only flag. It also covers saving edits and what a save sets
 * off: stored values and validity, recomputed dependent series, one step-completed event per
 * edited series, and audit entries. Sources come from TimeSeriesTestData over series of the shared
 * TestHost. A source that scales values, or whose type has no edit handler, is read-only and its
 * edits are dropped.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.MessageBus;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;
using Lordetro.Em2s.Application.Web.API.TimeSeries;
using Lordetro.Em2s.Bus;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class DataEditTests : IClassFixture<TestHost>
{
    private static readonly DateTime Start = TimeSeriesTestData.Start;
    private readonly TestHost host;

    public DataEditTests(TestHost host) => this.host = host;

    /// <summary>
    /// Records each completed edit step. It is registered as a singleton so the test reads back the
    /// same instance the handler registration uses.
    /// </summary>
    private sealed class StepRecorder : IInternalEventHandler<IDataEditStepCompleted>
    {
        public List<IDataEditStepCompleted> Events { get; } = [];

        public Task HandleAsync(IInternalEventReceptionContext<IDataEditStepCompleted> context, CancellationToken cancellationToken = default)
        {
            // Events are appended in arrival order, which the test compares with the order of the
            // edits.
            Events.Add(context.Event);
            return Task.CompletedTask;
        }
    }

    /// <summary>A source of a type that has no edit handler of its own.</summary>
    private sealed class OtherSource(Guid timeSeriesId) : ScalarDataSource
    {
        /// <summary>
        /// Reads go through a plain series source for the same id, so values are readable while the
        /// outer type stays one without an edit handler.
        /// </summary>
        private readonly ScalarTimeSeriesDataSource inner = new(timeSeriesId);

        public override Task<DoubleDataSamplesRange> GetDataAsync(IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default) => inner.GetDataAsync(context, query, cancellationToken);

        public override Task<DoubleDataSampleInstant> GetDataAsync(IDataSourceContext context, DataSourceInstantQuery query) => inner.GetDataAsync(context, query);

        public override HierarchyNodeView LocateInHierarchy(IDataSourceInHierarchyContext context) => inner.LocateInHierarchy(context);
    }

    /// <summary>
    /// A null lockDate asks for the series to be unlocked before the save; a date is the lock to
    /// keep or set.
    /// </summary>
    private static DataEditDataSamples<double?> Edit(ScalarDataSource source, DateTime? lockDate, params DataEditDataSample<double?>[] samples) =>
        new() { DataSource = source, LockDate = lockDate, Data = samples };

    /// <summary>
    /// Hour is an offset from Start; the comment text is wrapped only when given, so a null leaves
    /// the sample without one.
    /// </summary>
    private static DataEditDataSample<double?> Sample(int hour, double value, DataSampleValidityStatus status = DataSampleValidityStatus.NoCheck, string comment = null, bool userInput = false) =>
        new() { Time = Start.AddHours(hour), Value = value, ValidityStatus = status, Comment = comment == null ? null : DisplayDataSampleComments.From(comment), IsUserInput = userInput };

    [Fact]
    public async Task Edited_samples_are_stored_recomputed_announced_and_audited()
    {
        // A derived host with the recorder added as a singleton and as the handler for
        // IDataEditStepCompleted; it is disposed when the test ends.
        using var app = host.WithWebHostBuilder(b => b.ConfigureServices(s => s
            .AddSingleton<StepRecorder>().AddSingleton(new InternalEventHandlerRegistration(typeof(StepRecorder), typeof(IDataEditStepCompleted)))));
        using var scope = app.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<IDataEditService>();
        var flow = TimeSeriesTestData.Source(TestHost.PumpBFlow);
        var pressure = TimeSeriesTestData.Source(TestHost.PumpAPressure);
        var comments = app.Services.GetRequiredService<IDataSamplesCommentManager>();
        var pressureSeries = (TimeSeriesBase<double>)app.Services.GetRequiredService<IEntityStore>().GetEntity(TestHost.PumpAPressure);
        // Two comments inside the first hour, at Start+20 min and Start+40 min. The read below
        // shows them joined as "Seal; Leak" on Data[1], with Data[2] left without one.
        await comments.AddAsync(null, pressureSeries, new DataSamplesCommentCreation("Default", "Seal", [Start.AddMinutes(20)]));
        await comments.AddAsync(null, pressureSeries, new DataSamplesCommentCreation("Default", "Leak", [Start.AddMinutes(40)]));

        var before = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(flow, pressure));
        // Saves over [Start, Start+10h]: flow gets 10 at hour 1 with a comment, and pressure gets
        // 2.4 at hour 3 as validated user input.
        var saved = await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10),
        [
            Edit(flow, null, Sample(1, 10, comment: "Recalibrated")),
            Edit(pressure, null, Sample(3, 2.4, DataSampleValidityStatus.Validated, userInput: true))
        ]);
        // Reads PumpBPower as well, to see the recomputation that follows the flow edit.
        var after = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(flow, pressure, TimeSeriesTestData.Source(TestHost.PumpBPower)));

        Assert.All(before, r => Assert.False(r.TimeSeriesInformation.IsReadonly));
        Assert.Equal(8.5, before[0].Data[1].Value);
        Assert.Equal(("Seal; Leak", null), (before[1].Data[1].Comment?.Message, before[1].Data[2].Comment));
        // The save returns one stored sample per edited sample, in the order of the edits.
        Assert.Equal([Start.AddHours(1), Start.AddHours(3)], saved.Select(s => s.Time));
        var savedSample = saved[1];
        // A user-entered sample is stored as Raw with a single UserInput tag.
        Assert.Equal((Start.AddHours(3), DataSampleStatus.Raw, "UserInput"), (savedSample.Time, savedSample.Status, savedSample.Tags.Single().Name));
        var edited = after[0].Data[1];
        // The flow sample was sent with the default NoCheck, yet it reads back as
        // ManuallyValidated with the given value and comment.
        Assert.Equal((10.0, DataSampleValidityStatus.ManuallyValidated, "Recalibrated"), (edited.Value, edited.ValidityStatus, edited.Comment.Message));
        var entered = after[1].Data.Last();
        // The user sample at hour 3 is the last pressure sample read, and it keeps its IsUserInput
        // flag.
        Assert.Equal((Start.AddHours(3), 2.4, true), (entered.Time, entered.Value, entered.IsUserInput));
        // After the save, PumpBPower holds 16 and 20.
        Assert.Equal([16.0, 20.0], after[2].Data.Select(d => d.Value));
        var events = app.Services.GetRequiredService<StepRecorder>().Events;
        // One event per edited series, in the order of the edits; only the flow step reports a
        // computation result, for PumpBPower.
        Assert.Equal([TestHost.PumpBFlow, TestHost.PumpAPressure], events.Select(e => e.TimeSeries.Id));
        Assert.Equal(TestHost.PumpBPower, Assert.Single(events[0].ComputationResults).TimeSeries.Id);
        var logs = await app.Services.GetRequiredService<IAuditLogService>().GetLogsAsync(new AuditLogQuery { CategoryKey = "DataEdition" });
        // Two DataEdition entries, the manual entry first.
        Assert.Equal(["ManualDataSampleEntered", "DataValidationAction"], logs.Select(l => l.ActionKey));
        Assert.All(logs, l => Assert.Equal("supervisor", l.UserName));
        // Arguments 0, 1 and 4 of the manual-entry log are checked: "1", "1" and the pressure
        // series id.
        Assert.Equal(["1", "1", TestHost.PumpAPressure.ToString()], logs[0].Arguments.Where((_, i) => i is 0 or 1 or 4));
    }

    [Fact]
    public async Task A_user_sample_set_back_to_no_check_returns_to_its_raw_value_and_a_cleared_comment_is_removed()
    {
        using var scope = host.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<IDataEditService>();
        var source = TimeSeriesTestData.Source(TestHost.PumpAFlow);

        // The first save sets hours 1 and 3 without comments, so hour 3 becomes a manually
        // validated 20.
        await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10), [Edit(source, null, Sample(1, 13), Sample(3, 20))]);
        var edited = (await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(source)))[0].Data;
        // Sending hour 3 again with NoCheck, now that it is manually validated, reverts it.
        await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10), [Edit(source, null, Sample(3, 20, DataSampleValidityStatus.NoCheck))]);
        var reverted = (await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(source)))[0].Data;

        // Saving without a comment leaves hour 1 with none.
        Assert.Null(edited[1].Comment);
        Assert.Equal((20.0, DataSampleValidityStatus.ManuallyValidated), (edited[3].Value, edited[3].ValidityStatus));
        // After the revert, hour 3 shows its raw 13.8 and NoCheck again, so the raw value was kept
        // beneath the edit.
        Assert.Equal((13.8, DataSampleValidityStatus.NoCheck), (reverted[3].Value, reverted[3].ValidityStatus));
    }

    [Fact]
    public async Task A_given_lock_is_kept_over_the_save_and_without_one_the_series_is_unlocked_first()
    {
        using var scope = host.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<IDataEditService>();
        var source = TimeSeriesTestData.Source(TestHost.ValveCPosition);
        var series = (ScalarTimeSeries)host.Services.GetRequiredService<IEntityStore>().GetEntity(TestHost.ValveCPosition);
        // Locks the valve series at Start+1h before any edit.
        await series.LockDataSamplesAsync(Start.AddHours(1));

        var locked = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(source));
        // Passes back the lock date just read, so hour 0, inside the locked range, is not changed
        // while hour 2 is.
        await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10), [Edit(source, locked[0].LockDate, Sample(0, 41), Sample(2, 61))]);
        var keptLock = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(source));
        // Without a lock date the series is unlocked first, so hour 0 can now be set to 42.
        await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10), [Edit(source, null, Sample(0, 42))]);
        var unlocked = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(source));
        // The null literal becomes a null sample array, so this edit only moves the lock, here to
        // Start+2h.
        await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10), [Edit(source, Start.AddHours(2), null)]);

        Assert.Equal(Start.AddHours(1), locked[0].LockDate);
        Assert.Equal(Start.AddHours(1), keptLock[0].LockDate);
        // Under the kept lock, hour 0 stays 40 and hour 1 keeps 55, while hour 2 takes 61.
        Assert.Equal([40.0, 55.0, 61.0], keptLock[0].Data.Select(d => d.Value));
        Assert.Null(unlocked[0].LockDate);
        Assert.Equal(42.0, unlocked[0].Data[0].Value);
        // The new lock is read from the series itself, not through the service.
        Assert.Equal(Start.AddHours(2), await series.GetLockTimeAsync(null));
    }

    [Fact]
    public async Task Transformed_sources_and_sources_without_a_handler_are_read_only_and_left_unsaved()
    {
        using var scope = host.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<IDataEditService>();
        // DataScale 2 makes this source a transformed view of PumpAFlow.
        var scaled = new ScalarTimeSeriesDataSource(TestHost.PumpAFlow) { DataScale = 2 };
        var other = new OtherSource(TestHost.PumpAFlow);

        var read = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(scaled, other));
        var saved = await service.SaveScalarDataSamplesAsync(Start, Start.AddHours(10), [Edit(scaled, null, Sample(0, 1)), Edit(other, null, Sample(0, 2))]);
        var stored = await service.GetScalarDataSamplesAsync(TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow)));

        Assert.All(read, r => Assert.True(r.TimeSeriesInformation.IsReadonly));
        // Both sources read PumpAFlow, and the scaled one doubles the stored 12.5 to 25.
        Assert.Equal([25.0, 12.5], read.Select(r => r.Data[0].Value));
        // Edits on either source are skipped, so the save returns nothing.
        Assert.Empty(saved);
        // The stored value at hour 0 is still 12.5.
        Assert.Equal(12.5, stored[0].Data[0].Value);
    }
}
