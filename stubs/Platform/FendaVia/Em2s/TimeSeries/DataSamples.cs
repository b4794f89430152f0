// Stand-in for the missing platform: data samples, their statuses and the builders that make them.
namespace FendaVia.Em2s.TimeSeries;

public enum DataSampleStatus
{
    Raw,
    User
}

public enum DataSampleQuality
{
    Good,
    Uncertain,
    Bad
}

public enum DataSampleValidityStatus
{
    Invalid,
    InvalidForNullChange,
    Ignored,
    NoCheck,
    Anomalous,
    Modified,
    Validated,
    ValidPresumed,
    ValidConfirmed,
    ManuallyInvalidated,
    ManuallyValidated,
    ManuallyModified,
    ManuallyHidden,
    AutomaticallyModified
}

public sealed record DataSampleTag(string Name);

public class DataSample<T>
{
    public DateTime Time { get; init; }

    public DateTime? UpdatedTime { get; init; }

    public bool IsMissing { get; init; }

    public T Value { get; init; }

    public bool IsValid { get; init; } = true;

    public bool IsIgnored { get; init; }

    public DataSampleStatus Status { get; init; }

    public DataSampleQuality Quality { get; init; }

    public IEnumerable<DataSampleTag> Tags { get; init; } = [];

    public static DataSampleBuilder<T> CreateMissing(DateTime time) => new(time, default) { IsMissing = true };
}

public class SavedDataSample<T> : DataSample<T>
{
}

public class DataSampleBuilder<T>
{
    private readonly List<string> tags = [];

    public DataSampleBuilder(DataSample<T> dataSample)
    {
        Time = dataSample.Time;
        Value = dataSample.Value;
        IsMissing = dataSample.IsMissing;
        IsValid = dataSample.IsValid;
        IsIgnored = dataSample.IsIgnored;
        Status = dataSample.Status;
        Quality = dataSample.Quality;
        tags.AddRange(dataSample.Tags.Select(t => t.Name));
    }

    public DataSampleBuilder(DateTime time, T value)
    {
        Time = time;
        Value = value;
    }

    public DateTime Time { get; set; }

    public T Value { get; set; }

    public bool IsMissing { get; set; }

    public bool IsValid { get; set; } = true;

    public bool IsIgnored { get; set; }

    public DataSampleStatus Status { get; set; }

    public DataSampleQuality Quality { get; set; }

    public DataSampleBuilder<T> WithTag(string tag)
    {
        if (!tags.Contains(tag))
        {
            tags.Add(tag);
        }

        return this;
    }

    public DataSampleBuilder<T> WithStatus(DataSampleStatus status)
    {
        Status = status;
        return this;
    }

    public DataSample<T> Build() => new()
    {
        Time = Time,
        Value = IsMissing ? default : Value,
        IsMissing = IsMissing,
        IsValid = IsValid,
        IsIgnored = IsIgnored,
        Status = Status,
        Quality = Quality,
        Tags = tags.Select(t => new DataSampleTag(t)).ToArray()
    };
}

public static class DataSampleExtensions
{
    public static bool IsNotMissing<T>(this DataSample<T> dataSample) => dataSample != null && !dataSample.IsMissing;

    public static DataSampleValidityStatus GetValidityStatus<T>(this DataSample<T> dataSample) => dataSample switch
    {
        { IsIgnored: true } => DataSampleValidityStatus.Ignored,
        { IsValid: false, Status: DataSampleStatus.User } => DataSampleValidityStatus.ManuallyInvalidated,
        { IsValid: false } => DataSampleValidityStatus.Invalid,
        { Status: DataSampleStatus.User } => DataSampleValidityStatus.ManuallyValidated,
        _ => DataSampleValidityStatus.NoCheck
    };
}

public class IntervalTimeSeriesQuery
{
    public IntervalTimeSeriesQuery(DateTime startTime, DateTime endTime)
    {
        StartTime = startTime;
        EndTime = endTime;
    }

    public DateTime StartTime { get; }

    public DateTime EndTime { get; }

    public bool IncludeRecordByStatus { get; set; }

    public bool IncludeTags { get; set; }

    public bool? IsIgnored { get; set; }
}

public class InstantTimeSeriesQuery
{
    public InstantTimeSeriesQuery(DateTime time) => Time = time;

    public DateTime Time { get; }
}

public class DataSamplesDeletionCriteria
{
    public DataSamplesDeletionCriteria(DateTime? startTime, DateTime? endTime)
    {
        StartTime = startTime;
        EndTime = endTime;
    }

    public DateTime? StartTime { get; }

    public DateTime? EndTime { get; }
}

public class DataSampleStatusRecordsDeletionCriteria
{
    private DataSampleStatusRecordsDeletionCriteria(FiniteIntervalTime interval, DataSampleStatus status)
    {
        Interval = interval;
        Status = status;
    }

    public FiniteIntervalTime Interval { get; }

    public DataSampleStatus Status { get; }

    public static DataSampleStatusRecordsDeletionCriteria CreateUserStatusCriteria(FiniteIntervalTime interval) => new(interval, DataSampleStatus.User);
}

public class TimeSeriesDataSamplesStatusRecordsDeletionOptions
{
}
