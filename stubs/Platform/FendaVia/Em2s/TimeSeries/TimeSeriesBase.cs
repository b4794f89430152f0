// Stand-in for the missing platform: time series entities holding their samples in memory.
namespace FendaVia.Em2s.TimeSeries;

public abstract class TimeSeriesSourceBase
{
}

public class UserInputTimeSeriesSource : TimeSeriesSourceBase
{
}

public interface IDataConnectorTimeSeriesSource
{
    DataConnector DataConnector { get; }

    DateTime? GetAcquisitionStartTime(DateTime endTime);
}

public class TimeSeriesDataConnectorSource<T> : TimeSeriesSourceBase, IDataConnectorTimeSeriesSource
{
    public DataConnector DataConnector { get; set; }

    public DateTime? TimeOfLastReceivedValue { get; set; }

    public DateTime? GetAcquisitionStartTime(DateTime endTime) => TimeOfLastReceivedValue;
}

public abstract class TimeSeriesBase : EntityBase
{
    public string Mnemonic { get; set; }

    public TimeSeriesSourceBase Source { get; set; }

    public bool IsCodedComputeMethod { get; set; }

    public object ComputeMethod { get; set; }

    public Quantity Quantity { get; set; }

    public string SourceDisplayName => Source is IDataConnectorTimeSeriesSource connectorSource ? connectorSource.DataConnector?.Name : Source?.GetType().Name;

    public DateTime? LastComputeTime { get; set; }
}

public abstract class TimeSeriesBase<T> : TimeSeriesBase
{
    private readonly object sync = new();
    private readonly SortedDictionary<DateTime, DataSample<T>> samples = [];
    private readonly Dictionary<DateTime, DataSample<T>> rawSamplesUnderUserRecords = [];
    private DateTime? lockTime;

    public Task<IEnumerable<DataSample<T>>> GetDataSamplesAsync(IntervalTimeSeriesQuery query)
    {
        lock (sync)
        {
            IEnumerable<DataSample<T>> result = samples.Values
                .Where(s => s.Time >= query.StartTime && s.Time <= query.EndTime)
                .Where(s => query.IsIgnored == null || s.IsIgnored == query.IsIgnored.Value)
                .ToList();
            return Task.FromResult(result);
        }
    }

    public Task<DataSample<T>> GetDataSampleAsync(InstantTimeSeriesQuery query)
    {
        lock (sync)
        {
            return Task.FromResult(samples.Values.LastOrDefault(s => s.Time <= query.Time && !s.IsIgnored));
        }
    }

    public Task<IReadOnlyList<SavedDataSample<T>>> SaveDataSamplesAsync(List<DataSample<T>> dataSamples)
    {
        var saved = new List<SavedDataSample<T>>();
        lock (sync)
        {
            foreach (var dataSample in dataSamples.Where(s => lockTime == null || s.Time > lockTime))
            {
                if (dataSample.Status == DataSampleStatus.User && samples.TryGetValue(dataSample.Time, out var previous) && previous.Status == DataSampleStatus.Raw)
                {
                    rawSamplesUnderUserRecords[dataSample.Time] = previous;
                }

                var stored = new SavedDataSample<T>
                {
                    Time = dataSample.Time,
                    UpdatedTime = DateTime.UtcNow,
                    IsMissing = dataSample.IsMissing,
                    Value = dataSample.Value,
                    IsValid = dataSample.IsValid,
                    IsIgnored = dataSample.IsIgnored,
                    Status = dataSample.Status,
                    Quality = dataSample.Quality,
                    Tags = dataSample.Tags
                };
                samples[dataSample.Time] = stored;
                saved.Add(stored);
            }
        }

        return Task.FromResult<IReadOnlyList<SavedDataSample<T>>>(saved);
    }

    public void DeleteDataSamples(DataSamplesDeletionCriteria criteria)
    {
        lock (sync)
        {
            foreach (var time in samples.Keys.Where(t => (criteria.StartTime == null || t >= criteria.StartTime) && (criteria.EndTime == null || t <= criteria.EndTime)).ToList())
            {
                samples.Remove(time);
                rawSamplesUnderUserRecords.Remove(time);
            }
        }
    }

    public Task DeleteDataSamplesStatusRecordsAsync(DataSampleStatusRecordsDeletionCriteria criteria, TimeSeriesDataSamplesStatusRecordsDeletionOptions options, TimeSeriesDataContainer container)
    {
        lock (sync)
        {
            foreach (var time in samples.Where(s => s.Key >= criteria.Interval.Start && s.Key <= criteria.Interval.End && s.Value.Status == criteria.Status).Select(s => s.Key).ToList())
            {
                if (rawSamplesUnderUserRecords.Remove(time, out var raw))
                {
                    samples[time] = raw;
                }
            }
        }

        return Task.CompletedTask;
    }

    public Task<DateTime?> GetLockTimeAsync(TimeSeriesDataContainer container)
    {
        lock (sync)
        {
            return Task.FromResult(lockTime);
        }
    }

    public Task LockDataSamplesAsync(DateTime time)
    {
        lock (sync)
        {
            lockTime = time;
        }

        return Task.CompletedTask;
    }

    public Task UnlockDataSamplesAsync(TimeSeriesDataContainer container)
    {
        lock (sync)
        {
            lockTime = null;
        }

        return Task.CompletedTask;
    }
}

/// <summary>A time series of numbers.</summary>
public class ScalarTimeSeries : TimeSeriesBase<double>
{
}

public class TimeSeriesDataContainer
{
    public string Name { get; init; } = "Default";
}

public interface ITimeSeriesDataContainerManager
{
    Task<TimeSeriesDataContainer> GetDefaultAsync();
}

public interface IFormattedDataSampleConverter
{
    double? ConvertToReferenceUnitValue(TimeSeriesBase<double> timeSeries, double? value);
}

public class TimeSeriesProperties
{
    public DateTime? FirstDataSampleTime { get; init; }

    public DateTime? LastDataSampleTime { get; init; }

    public DateTime? LockTime { get; init; }

    public DateTime? LastComputeTime { get; init; }
}

public interface ITimeSeriesManager
{
    Task<TimeSeriesProperties> GetPropertiesAsync(ScalarTimeSeries timeSeries);
}
