// Stand-in for the missing platform: data sources that read time series, and their queries and results.
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.TimeSeries;

public enum AggregationFunction
{
    None,
    Average,
    Minimum,
    Maximum,
    Sum
}

public enum DataSamplesType
{
    ModelValue,
    DisplayValue
}

public abstract class DataSourceQuery
{
    public void TruncateMilliseconds() => OnTruncateMilliseconds();

    protected abstract void OnTruncateMilliseconds();
}

public class DataSourceIntervalQuery : DataSourceQuery
{
    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public bool EnableDataSimplification { get; set; }

    public bool IncludeIgnoredDataSamples { get; private set; }

    public void DoNotIgnoreDataSamples() => IncludeIgnoredDataSamples = true;

    protected override void OnTruncateMilliseconds()
    {
        StartTime = DateTimeHelper.RoundToSeconds(StartTime);
        EndTime = DateTimeHelper.RoundToSeconds(EndTime);
    }
}

public class DataSourceInstantQuery : DataSourceQuery
{
    public DateTime Time { get; set; }

    protected override void OnTruncateMilliseconds() => Time = DateTimeHelper.RoundToSeconds(Time);
}

public class DisplayUnit
{
    public string DisplaySymbol { get; init; }
}

public class TimeSeriesInformation
{
    public Guid Id { get; init; }

    public string Name { get; init; }

    public string Path { get; init; }

    public DisplayUnit DisplayUnit { get; init; }

    public DateTime? LockDate { get; init; }

    public bool IsReadonly { get; set; }
}

public class DoubleDataSamplesRange
{
    public TimeSeriesInformation TimeSeriesInformation { get; init; }

    public IEnumerable<DataSample<double>> Data { get; init; } = [];

    public DataSamplesComments Comments { get; init; }
}

public class DoubleDataSampleInstant
{
    public TimeSeriesInformation TimeSeriesInformation { get; init; }

    public DataSample<double> Data { get; init; }

    public DataSamplesComments Comments { get; init; }
}

public interface IDataSourceContext
{
    DateTime? ApplicationTime { get; }

    Guid? CurrentHierarchyNodeId { get; }

    bool IsSnapshotTime { get; }

    IServiceProvider ServiceProvider { get; }
}

public interface IDataSourceInHierarchyContext : IDataSourceContext
{
    Guid? DataSourceId { get; }

    string HierarchyName { get; }
}

[System.Text.Json.Serialization.JsonConverter(typeof(DataSourceJsonConverter<DataSource>))]
public abstract class DataSource
{
    public virtual bool IsLinkedToHierarchy => false;
}

public abstract class ScalarDataSource : DataSource
{
    public Guid TimeSeriesId { get; set; }

    public abstract Task<DoubleDataSamplesRange> GetDataAsync(IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default);

    public abstract Task<DoubleDataSampleInstant> GetDataAsync(IDataSourceContext context, DataSourceInstantQuery query);

    public abstract HierarchyNodeView LocateInHierarchy(IDataSourceInHierarchyContext context);
}

public class ScalarTimeSeriesDataSource : ScalarDataSource
{
    public ScalarTimeSeriesDataSource()
    {
    }

    public ScalarTimeSeriesDataSource(Guid timeSeriesId) => TimeSeriesId = timeSeriesId;

    public AggregationFunction Aggregation { get; set; }

    public DataSamplesType DataSamplesType { get; set; }

    public double DataScale { get; set; } = 1;

    public double DataOffset { get; set; }

    public TimeSpan TimeShift { get; set; }

    public bool ExtendLastValue { get; set; }

    public override bool IsLinkedToHierarchy => true;

    /// <summary>The samples of the series in the interval, shifted, scaled and aggregated as the source says; null when the series is gone.</summary>
    public override async Task<DoubleDataSamplesRange> GetDataAsync(IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default)
    {
        if (GetTimeSeries(context) is not { } series)
        {
            return null;
        }

        var stored = await series.GetDataSamplesAsync(new IntervalTimeSeriesQuery(query.StartTime - TimeShift, query.EndTime - TimeShift) { IsIgnored = query.IncludeIgnoredDataSamples ? null : false });
        var samples = stored.Select(Transform).ToList();
        if (Aggregation != AggregationFunction.None)
        {
            var values = samples.Where(s => s.IsValid && !s.IsMissing).Select(s => s.Value).ToList();
            samples = values.Count == 0 ? [] :
            [
                new DataSample<double>
                {
                    Time = query.StartTime,
                    Value = Aggregation switch
                    {
                        AggregationFunction.Average => values.Average(),
                        AggregationFunction.Minimum => values.Min(),
                        AggregationFunction.Maximum => values.Max(),
                        _ => values.Sum()
                    }
                }
            ];
        }

        return new DoubleDataSamplesRange
        {
            TimeSeriesInformation = await GetInformationAsync(series),
            Data = samples,
            Comments = await GetCommentsAsync(context, series, new IntervalTime(query.StartTime - TimeShift, query.EndTime - TimeShift))
        };
    }

    /// <summary>The last sample at or before the time; null when the series is gone.</summary>
    public override async Task<DoubleDataSampleInstant> GetDataAsync(IDataSourceContext context, DataSourceInstantQuery query)
    {
        if (GetTimeSeries(context) is not { } series)
        {
            return null;
        }

        var sample = await series.GetDataSampleAsync(new InstantTimeSeriesQuery(query.Time - TimeShift));
        return new DoubleDataSampleInstant
        {
            TimeSeriesInformation = await GetInformationAsync(series),
            Data = sample == null ? null : Transform(sample),
            Comments = sample == null ? null : await GetCommentsAsync(context, series, new IntervalTime(sample.Time, sample.Time))
        };
    }

    /// <summary>The node of the series in the context's hierarchy (the workspace by default), under the context's node when it names one.</summary>
    public override HierarchyNodeView LocateInHierarchy(IDataSourceInHierarchyContext context)
    {
        var hierarchyService = context.ServiceProvider.GetRequiredService<IHierarchyService>();
        var definition = hierarchyService.GetDefinition(context.HierarchyName ?? Hierarchy.DefaultHierarchyDefinitions.WorkspaceHierarchy);
        var root = context.DataSourceId is Guid nodeId ? hierarchyService.GetNode(definition, nodeId) : hierarchyService.GetRootNode(definition, null);
        return root?.FindEntity(TimeSeriesId);
    }

    private ScalarTimeSeries GetTimeSeries(IDataSourceContext context) => context.ServiceProvider.GetRequiredService<IEntityStore>().GetEntity(TimeSeriesId) as ScalarTimeSeries;

    private DataSample<double> Transform(DataSample<double> sample) => new()
    {
        Time = sample.Time + TimeShift,
        UpdatedTime = sample.UpdatedTime,
        IsMissing = sample.IsMissing,
        Value = sample.IsMissing ? sample.Value : sample.Value * DataScale + DataOffset,
        IsValid = sample.IsValid,
        IsIgnored = sample.IsIgnored,
        Status = sample.Status,
        Quality = sample.Quality,
        Tags = sample.Tags
    };

    private static async Task<TimeSeriesInformation> GetInformationAsync(ScalarTimeSeries series) =>
        new()
        {
            Id = series.Id,
            Name = series.Name,
            Path = series.GetPath(),
            DisplayUnit = new DisplayUnit { DisplaySymbol = (series.Quantity?.DisplayConfiguration?.DisplayUnit ?? series.Quantity?.Unit)?.Symbol },
            LockDate = await series.GetLockTimeAsync(null)
        };

    private static async Task<DataSamplesComments> GetCommentsAsync(IDataSourceContext context, ScalarTimeSeries series, IntervalTime interval)
    {
        var comments = context.ServiceProvider.GetRequiredService<IDataSamplesCommentManager>();
        var containers = context.ServiceProvider.GetRequiredService<ITimeSeriesDataContainerManager>();
        return await comments.FindAsync(await containers.GetDefaultAsync(), series, new DataSamplesCommentCriteria(interval));
    }
}

public class DataSourceContextFactory
{
    private readonly IServiceProvider serviceProvider;

    public DataSourceContextFactory(IServiceProvider serviceProvider) => this.serviceProvider = serviceProvider;

    public IDataSourceInHierarchyContext Create(Guid? dataSourceId = null, string hierarchyName = null, DateTime? applicationTime = null, Guid? currentHierarchyNodeId = null, bool isSnapshotTime = false) =>
        new DataSourceContext(serviceProvider, dataSourceId, hierarchyName, applicationTime, currentHierarchyNodeId, isSnapshotTime);

    private sealed record DataSourceContext(IServiceProvider ServiceProvider, Guid? DataSourceId, string HierarchyName, DateTime? ApplicationTime, Guid? CurrentHierarchyNodeId, bool IsSnapshotTime) : IDataSourceInHierarchyContext;
}

public class DataEntrySettings
{
    public bool AllowManualDataEntry { get; set; }
}

public interface IScalarDataSourceDataEditHandler
{
    Task<DoubleDataSamplesRange> GetDataAsync(ScalarDataSource dataSource, IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default);

    Task<TimeSeriesBase<double>> GetTimeSeriesAsync(ScalarDataSource dataSource, CancellationToken cancellationToken = default);

    Task<bool> IsEditableAsync(ScalarDataSource dataSource, CancellationToken cancellationToken = default);

    Task<TimeSeriesDataContainer> GetTimeSeriesDataContainer(ScalarDataSource dataSource, CancellationToken cancellationToken = default);
}

public abstract class ScalarDataSourceDataEditHandler<TSource> : IScalarDataSourceDataEditHandler where TSource : ScalarDataSource
{
    public Task<DoubleDataSamplesRange> GetDataAsync(ScalarDataSource dataSource, IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default) =>
        GetDataAsync((TSource)dataSource, context, query, cancellationToken);

    public Task<TimeSeriesBase<double>> GetTimeSeriesAsync(ScalarDataSource dataSource, CancellationToken cancellationToken = default) => GetTimeSeriesAsync((TSource)dataSource, cancellationToken);

    public Task<bool> IsEditableAsync(ScalarDataSource dataSource, CancellationToken cancellationToken = default) => IsEditableAsync((TSource)dataSource, cancellationToken);

    public virtual Task<TimeSeriesDataContainer> GetTimeSeriesDataContainer(ScalarDataSource dataSource, CancellationToken cancellationToken = default) =>
        Task.FromResult(new TimeSeriesDataContainer());

    protected abstract Task<DoubleDataSamplesRange> GetDataAsync(TSource dataSource, IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default);

    protected abstract Task<bool> IsEditableAsync(TSource dataSource, CancellationToken cancellationToken = default);

    protected abstract Task<TimeSeriesBase<double>> GetTimeSeriesAsync(TSource dataSource, CancellationToken cancellationToken = default);
}

public interface IDataEditStepCompleted
{
    TimeSeriesBase<double> TimeSeries { get; }

    IReadOnlyList<SavedDataSample<double>> SavedDataSamples { get; }

    IReadOnlyList<FendaVia.Em2s.Execution.ComputeResults> ComputationResults { get; }
}

public class IntervalTimeGroupItem<T>
{
    public IntervalTimeGroupItem(T item, IntervalTime intervalTime)
    {
        Item = item;
        IntervalTime = intervalTime;
    }

    public T Item { get; }

    public IntervalTime IntervalTime { get; }
}

public class IntervalTimeGroupItems<T>
{
    public IntervalTimeGroupItems(IntervalTime intervalTime, IReadOnlyList<IntervalTimeGroupItem<T>> items)
    {
        IntervalTime = intervalTime;
        Items = items;
    }

    public IntervalTime IntervalTime { get; }

    public IReadOnlyList<IntervalTimeGroupItem<T>> Items { get; }
}

public static class TimeSeriesIntervalTimeHelper
{
    /// <summary>Cuts the span of all items into consecutive windows of <paramref name="step"/>, each listing the items clipped to it.</summary>
    public static IReadOnlyList<IntervalTimeGroupItems<T>> Split<T>(IEnumerable<T> items, Func<T, IntervalTime> interval, TimeSpan step)
    {
        var list = items.Select(i => (Item: i, Interval: interval(i))).ToList();
        var groups = new List<IntervalTimeGroupItems<T>>();
        if (list.Count == 0)
        {
            return groups;
        }

        var start = list.Min(i => i.Interval.Start);
        var end = list.Max(i => i.Interval.End);
        for (var windowStart = start; windowStart < end;)
        {
            var windowEnd = (end - windowStart) <= step ? end : windowStart + step;
            var groupItems = list.Where(i => i.Interval.Start < windowEnd && i.Interval.End > windowStart)
                .Select(i => new IntervalTimeGroupItem<T>(i.Item, new IntervalTime(i.Interval.Start > windowStart ? i.Interval.Start : windowStart, i.Interval.End < windowEnd ? i.Interval.End : windowEnd)))
                .ToList();
            if (groupItems.Count > 0)
            {
                groups.Add(new IntervalTimeGroupItems<T>(new IntervalTime(windowStart, windowEnd), groupItems));
            }

            windowStart = windowEnd;
        }

        return groups;
    }
}
