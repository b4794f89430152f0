// Stand-in for the missing platform: acquisition of time series values from their data connectors (a device stand-in).
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.Logging;

namespace Lordetro.Em2s.Application.DataConnector;

public class TimeSeriesSourceAcquisition
{
    public TimeSeriesBase TimeSeries { get; init; }

    public DateTime? StartTime { get; init; }

    public DateTime EndTime { get; init; }
}

public class TimeSeriesSourceAcquisitionCollection : List<TimeSeriesSourceAcquisition>
{
    public void Add(TimeSeriesBase timeSeries, DateTime? startTime, DateTime endTime) => Add(new TimeSeriesSourceAcquisition { TimeSeries = timeSeries, StartTime = startTime, EndTime = endTime });
}

public class DataConnectorAcquisitionOptions
{
    public DataConnectorAcquisitionOptions(DateTime? startTime, DateTime endTime, CancellationToken cancellationToken, IProgress progress)
    {
        StartTime = startTime;
        EndTime = endTime;
        CancellationToken = cancellationToken;
        Progress = progress;
    }

    public DateTime? StartTime { get; }

    public DateTime EndTime { get; }

    public CancellationToken CancellationToken { get; }

    public IProgress Progress { get; }

    public bool DeletePreviousDataSamples { get; set; }

    public bool UpdateLastAcquisitionTime { get; set; }

    public TimeSeriesSourceAcquisitionCollection TimeSeriesSources { get; } = [];
}

public class AcquisitionTaskGroupExecutionOptions
{
    public AcquisitionTaskGroupExecutionOptions(DataConnectorAcquisitionOptions dataConnectorOptions, TimeSpan step)
    {
        DataConnectorOptions = dataConnectorOptions;
        Step = step;
    }

    public DataConnectorAcquisitionOptions DataConnectorOptions { get; }

    public TimeSpan Step { get; }
}

public class AcquisitionTaskGroupExecutionContext
{
    private readonly ITaskExecutionContext taskExecutionContext;
    private readonly AcquisitionTaskGroupExecutionOptions options;
    private readonly ILogger logger;

    public AcquisitionTaskGroupExecutionContext(ITaskExecutionContext taskExecutionContext, AcquisitionTaskGroupExecutionOptions options, ILogger logger)
    {
        this.taskExecutionContext = taskExecutionContext;
        this.options = options;
        this.logger = logger;
    }

    /// <summary>
    /// Reads each series' device in steps of the options' step over its interval: one value at each multiple of the
    /// connector's period (a daily sine around 10), written as raw samples.
    /// </summary>
    public async Task RunAcquisitionAsync()
    {
        var connectorOptions = options.DataConnectorOptions;
        var sources = connectorOptions.TimeSeriesSources
            .Select(s => (Series: (TimeSeriesBase<double>)s.TimeSeries, Start: s.StartTime ?? connectorOptions.StartTime ?? s.EndTime, s.EndTime))
            .Select(s => (s.Series, s.Start, s.EndTime, Steps: Math.Max(1, (int)Math.Ceiling((s.EndTime - s.Start) / options.Step))))
            .ToList();
        int total = sources.Sum(s => s.Steps), done = 0;
        foreach (var (series, start, end, steps) in sources)
        {
            var source = (TimeSeriesDataConnectorSource<double>)series.Source;
            var period = source.DataConnector.Period.Ticks;
            if (connectorOptions.DeletePreviousDataSamples)
            {
                series.DeleteDataSamples(new DataSamplesDeletionCriteria(start, end));
            }

            for (var step = 0; step < steps; step++)
            {
                connectorOptions.CancellationToken.ThrowIfCancellationRequested();
                var from = start + options.Step * step;
                var to = step == steps - 1 ? end.AddTicks(1) : from + options.Step;
                var samples = new List<DataSample<double>>();
                for (var time = new DateTime((from.Ticks + period - 1) / period * period, DateTimeKind.Utc); time < to; time = time.AddTicks(period))
                {
                    samples.Add(new DataSample<double> { Time = time, Value = Math.Round(10 + 5 * Math.Sin(time.TimeOfDay.TotalHours * Math.PI / 12), 3), Status = DataSampleStatus.Raw });
                }

                await series.SaveDataSamplesAsync(samples);
                if (connectorOptions.UpdateLastAcquisitionTime && samples.Count > 0 && !(source.TimeOfLastReceivedValue >= samples[^1].Time))
                {
                    source.TimeOfLastReceivedValue = samples[^1].Time;
                }

                logger?.LogInformation("Acquired {Count} samples of {TimeSeries} from {Start} to {End}", samples.Count, series.Name, from, to > end ? end : to);
                connectorOptions.Progress.Report(++done, total);
            }
        }
    }
}
