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

    public Task RunAcquisitionAsync() => throw new NotImplementedException();
}
