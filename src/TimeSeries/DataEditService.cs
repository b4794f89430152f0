/*
 * Reads scalar data samples for editing and saves edited samples back, one data source at a time.
 * Reading asks each source's edit handler for its data, comments, time series, container and lock
 * time, and packs them into one result per source. Saving first keeps only the sources that are
 * editable and have a time series. Then, inside a single compute session, it handles the lock,
 * compares the edited samples with the stored ones, saves the changes, updates the default
 * comments, deletes stale user status records, and flushes compute for each series in turn. After
 * the session closes, it publishes one completion event for each series that had samples to save.
 */
namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries.DataEdit;
using Lordetro.Em2s.Bus;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Scalar data edit service.
/// </summary>
public class DataEditService : IDataEditService
{
    //Tolerance for scalar data samples comparison
    private const double Epsilon = 1E-06D;
    /// <summary>
    /// Comment type used both to read the existing comment at a sample time and to create new ones;
    /// comments of other types are ignored by the save.
    /// </summary>
    private const string DefaultCommentType = "Default";
    private readonly ILogger<DataEditService> logger;
    private readonly ITimeSeriesDataContainerManager timeSeriesDataContainerManager;
    private readonly IDataSamplesCommentManager dataSamplesCommentManager;
    private readonly IExecutionContext executionContext;
    private readonly ScalarDataSourceDataEditHandlerProvider dataEditHandlerProvider;
    private readonly IServiceProvider serviceProvider;
    private readonly IInternalEventBus internalEventBus;
    private readonly DataSourceContextFactory dataSourceContextFactory;
    /// <summary>
    /// Validity states whose edit, applied to a sample that already has User status, removes that
    /// user override instead of saving a new one (see the deletion of status records after the
    /// save).
    /// </summary>
    private readonly DataSampleValidityStatus[] possibleRawStatus = new[]
    {
        DataSampleValidityStatus.Invalid,
        DataSampleValidityStatus.NoCheck,
        DataSampleValidityStatus.Anomalous
    };

    public DataEditService(ILogger<DataEditService> logger,
                            IServiceProvider serviceProvider,
                            ITimeSeriesDataContainerManager timeSeriesDataContainerManager,
                            IDataSamplesCommentManager dataSamplesCommentManager,
                            IExecutionContext executionContext,
                            ScalarDataSourceDataEditHandlerProvider dataEditHandlerProvider,
                            IInternalEventBus internalEventBus,
                            DataSourceContextFactory dataSourceContextFactory)
    {
        this.logger = logger;
        this.serviceProvider = serviceProvider;
        this.timeSeriesDataContainerManager = timeSeriesDataContainerManager;
        this.dataSamplesCommentManager = dataSamplesCommentManager;
        this.executionContext = executionContext;
        this.dataEditHandlerProvider = dataEditHandlerProvider;
        this.internalEventBus = internalEventBus;
        this.dataSourceContextFactory = dataSourceContextFactory;
    }

    /// <summary>
    /// Get all scalar data samples for all scalar data sources
    /// <br></br>
    /// This method include only data samples that belong to the query interval
    /// </summary>
    public async Task<DataEditDataSamples<double>[]> GetScalarDataSamplesAsync(DataQuery<DataSourceIntervalQuery, ScalarDataSource> query)
    {
        var stopwatchGetDataSamples = Stopwatch.StartNew();

        query.Query.TruncateMilliseconds();

        // Built once and shared by every data source handler in the loop below.
        var dataSourceContext = query.ApplicationContext.ConvertToDataSourceContext(this.dataSourceContextFactory);

        var results = new List<DataEditDataSamples<double>>();
        foreach (var dataSource in query.DataSources)
        {
            // A handler is picked for each source; it supplies the data, the time series and its
            // container, and these can differ from one source to the next.
            var dataSourceHandler = this.dataEditHandlerProvider.GetDataEditHandler(dataSource);
            var data = await dataSourceHandler.GetDataAsync(dataSource, dataSourceContext, query.Query);
            var ts = await dataSourceHandler.GetTimeSeriesAsync(dataSource);
            var tsdc = await dataSourceHandler.GetTimeSeriesDataContainer(dataSource);
            // The query's start and end times are passed so that only samples inside the query
            // interval end up in the result.
            var res = DataEditDataSamples<double>.Create(data.TimeSeriesInformation, dataSource, data.Data, data.Comments, query.Query.StartTime, query.Query.EndTime);
            // A source without a time series gets a null LockDate; otherwise the lock time is read
            // from the series for its own container.
            res.LockDate = ts is not null ? await ts.GetLockTimeAsync(tsdc) : null;
            results.Add(res);
        }

        stopwatchGetDataSamples.Stop();
        this.logger.LogInformation("Scalar data samples edit query executed in {DurationInMs:N0} ms", stopwatchGetDataSamples.ElapsedMilliseconds);

        return results.ToArray();
    }

		/// <summary>
		/// Save an interval of data samples for each data source.
		/// <br/>
		/// Only data samples that are different compare to database will be saved.
		/// </summary>
		/// <param name="data">scalar data edit data for each data source.</param>
		public async Task<IReadOnlyList<SavedDataSample<double>>> SaveScalarDataSamplesAsync(DateTime startTime, DateTime endTime, DataEditDataSamples<double?>[] data)
    {
        // Default data container
        var tsdc = await this.timeSeriesDataContainerManager.GetDefaultAsync();
        // Resolved once per save and used to convert each edited value to the series' reference
        // unit.
        var formattedDataSampleConverter = this.serviceProvider.GetRequiredService<IFormattedDataSampleConverter>();

        var dataList = new List<(DataEditDataSample<double?>[] DataEditDataSamples, DateTime? LockDataSample, TimeSeriesBase<double> TimeSeries, TimeSeriesDataContainer TimeSeriesDataContainer)>();

        foreach (var editedData in data)
        {
            var handler = this.dataEditHandlerProvider.GetDataEditHandler(editedData.DataSource);
            // Non-editable sources are skipped silently: they are not saved, get no event and add
            // nothing to the returned list.
            if (!await handler.IsEditableAsync(editedData.DataSource))
            {
                continue;
            }
            var timeSeries = await handler.GetTimeSeriesAsync(editedData.DataSource);
            var timeSeriesDataContainer = await handler.GetTimeSeriesDataContainer(editedData.DataSource);

            // Sources whose handler returns no time series are also dropped, so everything in
            // dataList has a non-null series.
            if (timeSeries is not null)
            {
                dataList.Add((editedData.Data, editedData.LockDate, timeSeries, timeSeriesDataContainer));
            }
        }

        // With nothing to save, the call returns an empty list before any compute session is
        // opened and without publishing events.
        if (dataList.Count == 0)
        {
            return new List<SavedDataSample<double>>();
        }

        var stopwatch = Stopwatch.StartNew();
        var savedDataSampleResults = new List<(TimeSeriesBase<double> TimeSeries, IReadOnlyList<SavedDataSample<double>> SavedDataSamples, ComputeResults[] ComputeResults)>();

        IReadOnlyList<SavedDataSample<double>> savedDataSamples = null;

        // One session covers every series; it is flushed after each series so that each series
        // gets its own ComputeResults.
        using (var computeDispatcher = this.executionContext.StartComputeSession(this.logger))
        {
            /*
                Without lock date, the data samples of the time series are unlocked before save.
                With a lock date, the lock is applied again after save.
            */
            foreach (var (dataEditDataSamples, lockDate, timeSeries, timeSeriesDataContainer) in dataList)
            {
                // When no lock date is given, the series' samples are unlocked before writing and
                // stay unlocked afterwards.
                if (!lockDate.HasValue)
                {
                    await timeSeries.UnlockDataSamplesAsync(timeSeriesDataContainer);
                }

                // Even with no edited samples, a given lock date is still re-applied, so an empty
                // edit can change only the lock.
                if (dataEditDataSamples is null || dataEditDataSamples.Length == 0)
                {
                    if (lockDate.HasValue)
                    {
                        await timeSeries.LockDataSamplesAsync(DateTimeHelper.RoundToSeconds(lockDate.Value));
                    }

                    continue;
                }

                // Scans for the earliest and latest edit times, for example 10:05, 10:00 and 10:10
                // give 10:00 to 10:10. The stored-sample query, the comment lookup and the compute
                // request all use this interval.
                var firstTime = DateTime.MaxValue;
                var lastTime = DateTime.MinValue;
                foreach (var d in dataEditDataSamples)
                {
                    if (d.Time < firstTime)
                    {
                        firstTime = d.Time;
                    }

                    if (d.Time > lastTime)
                    {
                        lastTime = d.Time;
                    }
                }

                // Tags and status records are requested, and IsIgnored = null returns ignored and
                // non-ignored samples alike, so every stored sample in the interval can be
                // matched.
                var intervalTimeSeriesQuery = new IntervalTimeSeriesQuery(firstTime, lastTime)
                {
                    IncludeRecordByStatus = true,
                    IncludeTags = true,
                    IsIgnored = null//To get all ignored and not ignored
                };

                var alreadyStoredDataSamples = await timeSeries.GetDataSamplesAsync(intervalTimeSeriesQuery);
                // Keyed by stored time; ToDictionary throws if two stored samples share a time.
                var dataSamplesMap = alreadyStoredDataSamples.ToDictionary(s => s.Time, s => s);//To efficiently get a data sample by time
                var intervalTime = new IntervalTime(firstTime, lastTime);

                // Maps each time to its first comment of the default type; times without one are
                // left out, and a null result from FindAsync gives an empty map.
                var dataSamplesCommentMap = (await this.dataSamplesCommentManager.FindAsync(tsdc, timeSeries, new DataSamplesCommentCriteria(intervalTime)))?.Times
                    ?.Select(commentTime => (commentTime.Time, Comment: commentTime.Comments.FirstOrDefault(c => c.Type == DefaultCommentType)))
                    .Where(tpl => tpl.Comment != null)
                    .ToDictionary(c => c.Time, c => c.Comment)
                    ?? new Dictionary<DateTime, DataSamplesComment>();

                var dataSamples = new List<DataSampleBuilder<double>>();
                var dataSamplesWithStatus = new List<DataSampleBuilder<double>>();
                var addedDataSamplesCommentByMessage = new Dictionary<string, List<DateTime>>();
                var updatedDataSamplesCommentById = new Dictionary<int, List<DateTime>>();

                foreach (var ds in dataEditDataSamples)
                {
                    DataSampleBuilder<double> dataSample;
                    var time = ds.Time;
                    // Stored samples and comments are looked up by this UTC time, and saved
                    // samples and comment times use it too.
                    var timeUtc = time.ToUniversalTime();
                    // A missing edit gives a null value, which turns into a missing sample below
                    // whatever was stored before.
                    var value = ds.IsMissing ? null : formattedDataSampleConverter.ConvertToReferenceUnitValue(timeSeries, ds.Value);
                    // Only Invalid and InvalidForNullChange count as invalid; Ignored, Modified
                    // and every other status count as valid.
                    var isValid = ds.ValidityStatus is not DataSampleValidityStatus.Invalid and not DataSampleValidityStatus.InvalidForNullChange;
                    var isIgnored = ds.ValidityStatus == DataSampleValidityStatus.Ignored;

                    if (value == null)
                    {
                        dataSample = DataSample<double>.CreateMissing(timeUtc);
                    }
                    else
                    {
                        // An existing sample is copied and changed only where the edit differs
                        // from it. A time with no stored sample becomes a new User sample.
                        if (dataSamplesMap.TryGetValue(timeUtc, out var displayedDataSample))
                        {
                            dataSample = new DataSampleBuilder<double>(displayedDataSample);
                            var hasBeenModified = false;

                            if (displayedDataSample.IsMissing)
                            {
                                dataSample.Value = value.Value;
                                hasBeenModified = true;
                            }

                            // Values count as changed only when they differ by at least Epsilon:
                            // stored 10.0 and edited 10.0000005 differ by 5E-07, so the stored
                            // value is kept.
                            if (displayedDataSample is not null && !displayedDataSample.IsMissing && Math.Abs(displayedDataSample.Value - value.Value) >= Epsilon)
                            {
                                dataSample.Value = value.Value;
                                hasBeenModified = true;
                            }

                            // InvalidForNullChange and Modified force the validity to be written,
                            // and the sample marked as modified, even when IsValid is unchanged.
                            if (displayedDataSample.IsValid != isValid || ds.ValidityStatus == DataSampleValidityStatus.InvalidForNullChange || ds.ValidityStatus == DataSampleValidityStatus.Modified)
                            {
                                dataSample.IsValid = isValid;
                                hasBeenModified = true;
                            }

                            if (displayedDataSample.IsIgnored != isIgnored)
                            {
                                dataSample.IsIgnored = isIgnored;
                                hasBeenModified = true;
                            }

                            // Any real change makes the sample a User sample and resets its
                            // quality to the default.
                            if (hasBeenModified)
                            {
                                dataSample.Status = DataSampleStatus.User;
                                dataSample.Quality = default(DataSampleQuality);
                            }

                            // Keep track of previous status user data sample, they will be deleted
                            if (displayedDataSample.Status == DataSampleStatus.User && this.possibleRawStatus.Contains(ds.ValidityStatus))
                            {
                                dataSamplesWithStatus.Add(dataSample);
                            }

                            dataSamplesMap.Remove(timeUtc);
                        }
                        else
                        {
                            dataSample = new DataSampleBuilder<double>(timeUtc, value.Value)
                            {
                                IsValid = isValid,
                                IsIgnored = isIgnored,
                                Status = DataSampleStatus.User
                            };
                        }
                    }

                    if (ds.IsUserInput)
                    {
                        // Samples marked as user input get the UserInput tag, and their status is
                        // set to Raw, overriding any User status set above.
                        dataSample.WithTag("UserInput").WithStatus(DataSampleStatus.Raw);
                    }

                    dataSamples.Add(dataSample);

                    // If the edit's message differs from the stored default comment at this time,
                    // including when the edit has no message, the time is grouped under that
                    // comment's id for deletion.
                    if (dataSamplesCommentMap.TryGetValue(timeUtc, out var comment))
                    {
                        if (ds.Comment?.Message != comment.Message)
                        {
                            if (!updatedDataSamplesCommentById.TryGetValue(comment.Id, out var datetimes))
                            {
                                updatedDataSamplesCommentById[comment.Id] = datetimes = new List<DateTime>();
                            }

                            datetimes.Add(timeUtc);
                        }
                    }

                    // A non-empty message that differs from the stored one is grouped by its text,
                    // so all times sharing a message get one comment. Example: stored "A", edit
                    // "B" deletes A at that time and adds B; edit "A" changes nothing.
                    if (!string.IsNullOrEmpty(ds.Comment?.Message))
                    {
                        if (ds.Comment.Message != comment?.Message)
                        {
                            if (!addedDataSamplesCommentByMessage.TryGetValue(ds.Comment.Message, out var datetimes))
                            {
                                addedDataSamplesCommentByMessage[ds.Comment.Message] = datetimes = new List<DateTime>();
                            }

                            datetimes.Add(timeUtc);
                        }
                    }
                }

                // Select user status removed
                var addInDatabase = dataSamples.Except(dataSamplesWithStatus).Select(d => d.Build()).ToList();
                // Every edited sample is written, whether or not it changed, except those set
                // aside for status deletion above.
                savedDataSamples = await timeSeries.SaveDataSamplesAsync(addInDatabase);

                //Update comment with different text
                foreach (var e in updatedDataSamplesCommentById)
                {
                    // Removes the comment with this id only at the grouped times.
                    var deletion = new DataSamplesCommentDeletion(e.Key);
                    deletion.Times.AddRange(e.Value);
                    await this.dataSamplesCommentManager.DeleteAsync(tsdc, timeSeries, deletion);
                }

                //Added new comments
                foreach (var kp in addedDataSamplesCommentByMessage)
                {
                    // Creates one default-type comment for each distinct message, covering all of
                    // its times.
                    var creation = new DataSamplesCommentCreation(DefaultCommentType, kp.Key, kp.Value);
                    await this.dataSamplesCommentManager.AddAsync(tsdc, timeSeries, creation);
                }

                // Delete user data sample with modified raw
                foreach (var ds in dataSamplesWithStatus)
                {
                    // The deletion interval starts and ends at the sample's own time, so only that
                    // instant's User status records are removed.
                    var deletionCriteria = DataSampleStatusRecordsDeletionCriteria.CreateUserStatusCriteria(new FiniteIntervalTime(ds.Time, ds.Time));
                    await timeSeries.DeleteDataSamplesStatusRecordsAsync(deletionCriteria, new TimeSeriesDataSamplesStatusRecordsDeletionOptions(), tsdc);
                }

                // Compute series, horizon detection
                computeDispatcher.AppendObservedCompute(firstTime, lastTime, timeSeries);

                // Flushing here ties the compute results to this series before the next series is
                // handled.
                var computeResults = computeDispatcher.Flush();

                savedDataSampleResults.Add((TimeSeries: timeSeries, SavedDataSamples: savedDataSamples, ComputeResults: computeResults));

                // Lock time series after save
                if (lockDate.HasValue)
                {
                    // Lock again after the save, so the series ends up locked at the requested
                    // date.
                    await timeSeries.LockDataSamplesAsync(DateTimeHelper.RoundToSeconds(lockDate.Value));
                }
            }
        }

        // Events are published only after the compute session is disposed, one per series that had
        // samples to save.
        await this.PublishDataEditStepCompletedEvents(savedDataSampleResults);
        stopwatch.Stop();
        this.logger.LogInformation("Scalar data save executed in {DurationInMs} ms", stopwatch.ElapsedMilliseconds);

        // Holds the saved samples of every series that had samples to save; empty when none did.
        return savedDataSampleResults.SelectMany(r => r.SavedDataSamples).ToList();
    }

    /// <summary>
    /// Publish the data edit step completed event.
    /// </summary>
    /// <param name="savedDataSampleResults">Result after delete and save action.</param>
    private async Task PublishDataEditStepCompletedEvents(List<(TimeSeriesBase<double> TimeSeries, IReadOnlyList<SavedDataSample<double>> SavedDataSamples, ComputeResults[] ComputeResults)> savedDataSampleResults)
    {
        // Events are published and awaited one after another, in the order the series were saved.
        foreach (var savedDataSampleResult in savedDataSampleResults)
        {
            IDataEditStepCompleted dataEditStepCompletedEvent = new DataEditStepCompleted(savedDataSampleResult.TimeSeries, savedDataSampleResult.SavedDataSamples, savedDataSampleResult.ComputeResults);
            // Passes the default cancellation token, so the wait for subscribers cannot be
            // cancelled from here.
            await this.internalEventBus.PublishAndWaitAsync(dataEditStepCompletedEvent, default);
        }
    }
}
