/*
 * Runs a time-series data acquisition as a task. Execute copies the task's progress and
 * cancellation into the shared options and stops with a warning when no series are given.
 * Otherwise it builds data-connector options that cover every series and hands them to an
 * acquisition group context, which it runs synchronously. While building, each series without an
 * explicit start asks its source for one. Series whose computed start falls after their end are
 * dropped and reported together in one warning.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;

using System.Text;

using Microsoft.Extensions.DependencyInjection;

using Lordetro.Em2s.Application.DataConnector;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal class AcquisitionTaskWorkflow
    : ITaskWorkflow
{
    /// <summary>
    /// Caller-supplied settings. Execute overwrites their Progress and CancellationToken with the
    /// current task's values, so this object carries the latest run's state.
    /// </summary>
    private readonly TimeSeriesAdministrationAcquisitionOptions options;
    private readonly ILogger logger;

    public AcquisitionTaskWorkflow(
        TimeSeriesAdministrationAcquisitionOptions options,
        IServiceProvider serviceProvider)
    {
        this.options = options;

        // The logger is resolved from the container under the administration service's category,
        // not under this class's.
        this.logger = serviceProvider.GetService<ILogger<TimeSeriesDataAdministrationService>>();
    }

    public void Execute(ITaskExecutionContext context)
    {
        // Set before any other work so that anything later reading these options sees this task's
        // progress and cancellation.
        options.Progress = context.Progress;
        options.CancellationToken = context.CancellationToken;

        if (!options.TimeSeries.Any())
        {
            logger.LogWarning(TimeSeriesDataAdministrationResources.NoSpecifiedTimeSeries);
            return;
        }

        DataConnectorAcquisitionOptions dataConnectorAcquisitionOptions =
            CreateDataConnectorAcquisitionOptions(context);

        AcquisitionTaskGroupExecutionContext acquisitionTaskExecutionContext = new(
            taskExecutionContext: context,
            options: new AcquisitionTaskGroupExecutionOptions(
                dataConnectorOptions: dataConnectorAcquisitionOptions,
                step: options.Step ?? TimeSpanHelper.MaxValueInSeconds),
            logger: logger);

        // Execute is synchronous, so it blocks here until the asynchronous acquisition completes.
        AsyncHelper.RunSynchronously(
            () => acquisitionTaskExecutionContext.RunAcquisitionAsync());
    }

    private DataConnectorAcquisitionOptions CreateDataConnectorAcquisitionOptions(
        ITaskExecutionContext context)
    {
        // Overall range spans every series; the start is null (open) if any series leaves its start open.
        // For starts 08:00 and 09:00 and ends 10:00 and 12:00 the range is 08:00 to 12:00.
        DateTime? startTime = options.TimeSeries.Any(ts => ts.StartTime == null) ? null : options.TimeSeries.Min(ts => ts.StartTime);
        DateTime endTime = options.TimeSeries.Max(ts => ts.EndTime);

        DataConnectorAcquisitionOptions dataConnectorAcquisitionOptions =
            new(startTime,
                endTime,
                context.CancellationToken,
                context.Progress)
            {
                DeletePreviousDataSamples = options.DeletePreviousDataSamples,
                UpdateLastAcquisitionTime = options.UpdateLastAcquisitionTime,
            };

        List<string> ignoredTimeSeries = [];

        foreach (TimeSeriesAcquisitionTimeSeriesInterval acquisitionTimeSeries in options.TimeSeries)
        {
            DateTime? timeSeriesStartTime;

            DateTime acquisitionEndTime = acquisitionTimeSeries.EndTime;

            // When a series has no start, the source derives one from the end. For an end of
            // 10:00, a returned 09:00 adds the series as 09:00 to 10:00, and a returned 11:00
            // skips it. The overall range start set above stays null in this case.
            if (!acquisitionTimeSeries.StartTime.HasValue)
            {
                timeSeriesStartTime = acquisitionTimeSeries.Source.GetAcquisitionStartTime(acquisitionEndTime);

                // If the source returns null, this lifted comparison is false, so the series is
                // kept with a null start.
                if (timeSeriesStartTime > acquisitionEndTime)
                {
                    ignoredTimeSeries.Add(
                        StringHelper.FormatInvariantCulture(
                            TimeSeriesDataAdministrationResources.TimeSeriesIgnoredDetail,
                            acquisitionTimeSeries.TimeSeries.Name,
                            acquisitionTimeSeries.TimeSeries.Id,
                            timeSeriesStartTime,
                            acquisitionEndTime));

                    continue; // Ignore this time series!
                }
            }
            else
            {
                timeSeriesStartTime = acquisitionTimeSeries.StartTime.Value;
            }

            // Only series that were not skipped reach here. Each carries its own start and end,
            // which can be narrower than the overall range.
            dataConnectorAcquisitionOptions.TimeSeriesSources.Add(
                acquisitionTimeSeries.TimeSeries,
                timeSeriesStartTime,
                acquisitionEndTime);
        }

        // Logged once after the loop, so all skipped series appear in a single warning.
        LogIgnoredTimeSeries(ignoredTimeSeries);

        return dataConnectorAcquisitionOptions;
    }

    private void LogIgnoredTimeSeries(List<string> ignoredTimeSeries)
    {
        // No warning is written when nothing was skipped.
        if (ignoredTimeSeries.Count == 0)
        {
            return;
        }

        // The message is a heading line followed by one detail line per skipped series.
        StringBuilder message = new();
        message.AppendLine(TimeSeriesDataAdministrationResources.TimeSeriesWillBeIgnored);

        foreach (string timeSeriesDetail in ignoredTimeSeries)
        {
            message.AppendLine(timeSeriesDetail);
        }

        logger.LogWarning(message.ToString());
    }
}
