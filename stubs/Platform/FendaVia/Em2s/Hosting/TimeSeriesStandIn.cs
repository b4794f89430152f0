// Stand-in for the missing platform: the time-series store's services (data container, comments, units, properties, compute engine).
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class TimeSeriesDataContainerManager : ITimeSeriesDataContainerManager
{
    private static readonly TimeSeriesDataContainer DefaultContainer = new();

    public Task<TimeSeriesDataContainer> GetDefaultAsync() => Task.FromResult(DefaultContainer);
}

/// <summary>Comments per series and sample time, each with its own id; the seed data's comments are there at start.</summary>
public class DataSamplesCommentManager : IDataSamplesCommentManager
{
    private readonly object sync = new();
    private readonly List<(Guid TimeSeriesId, DateTime Time, DataSamplesComment Comment)> comments = [];
    private int lastId;

    public DataSamplesCommentManager(EntityStore entityStore)
    {
        foreach (var comment in entityStore.SeedComments)
        {
            comments.Add((comment.TimeSeriesId, comment.Time, new DataSamplesComment { Id = ++lastId, Type = "Default", Message = comment.Message }));
        }
    }

    public Task<DataSamplesComments> FindAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentCriteria criteria)
    {
        lock (sync)
        {
            return Task.FromResult(new DataSamplesComments
            {
                Times = comments.Where(c => c.TimeSeriesId == timeSeries.Id && c.Time >= criteria.Interval.Start && c.Time <= criteria.Interval.End)
                    .GroupBy(c => c.Time)
                    .OrderBy(g => g.Key)
                    .Select(g => new DataSamplesCommentsAtTime { Time = g.Key, Comments = g.Select(c => c.Comment).ToList() })
                    .ToList()
            });
        }
    }

    public Task AddAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentCreation creation)
    {
        lock (sync)
        {
            var comment = new DataSamplesComment { Id = ++lastId, Type = creation.Type, Message = creation.Message };
            comments.AddRange(creation.Times.Select(time => (timeSeries.Id, time, comment)));
        }

        return Task.CompletedTask;
    }

    public Task DeleteAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentDeletion deletion)
    {
        lock (sync)
        {
            comments.RemoveAll(c => c.TimeSeriesId == timeSeries.Id && c.Comment.Id == deletion.Id && (deletion.Times.Count == 0 || deletion.Times.Contains(c.Time)));
        }

        return Task.CompletedTask;
    }
}

public class FormattedDataSampleConverter : IFormattedDataSampleConverter
{
    /// <summary>From the display unit to the unit the series stores (value = (display - offset) / scale).</summary>
    public double? ConvertToReferenceUnitValue(TimeSeriesBase<double> timeSeries, double? value)
    {
        var display = timeSeries.Quantity?.DisplayConfiguration?.DisplayUnit;
        return value == null || display == null ? value : (value - display.Offset) / display.Scale;
    }
}

public class TimeSeriesManager : ITimeSeriesManager
{
    /// <summary>The times of the first and last stored samples, the lock time and the last computation time.</summary>
    public async Task<TimeSeriesProperties> GetPropertiesAsync(ScalarTimeSeries timeSeries)
    {
        var samples = (await timeSeries.GetDataSamplesAsync(new IntervalTimeSeriesQuery(DateTime.MinValue, DateTime.MaxValue))).ToList();
        return new TimeSeriesProperties
        {
            FirstDataSampleTime = samples.FirstOrDefault()?.Time,
            LastDataSampleTime = samples.LastOrDefault()?.Time,
            LockTime = await timeSeries.GetLockTimeAsync(null),
            LastComputeTime = timeSeries.LastComputeTime
        };
    }
}

public class DataSourceProviderManager : IDataSourceProviderManager
{
    public IEnumerable<Type> DataSourceTypes { get; } = [typeof(Lordetro.Em2s.Application.TimeSeries.ScalarTimeSeriesDataSource)];
}

internal static class TimeSeriesStandInServiceCollectionExtensions
{
    public static IServiceCollection AddTimeSeriesStandIn(this IServiceCollection services) => services
        .AddSingleton<ITimeSeriesDataContainerManager, TimeSeriesDataContainerManager>()
        .AddSingleton<IDataSamplesCommentManager, DataSamplesCommentManager>()
        .AddSingleton<IFormattedDataSampleConverter, FormattedDataSampleConverter>()
        .AddSingleton<ITimeSeriesManager, TimeSeriesManager>()
        .AddSingleton<IDataSourceProviderManager, DataSourceProviderManager>();
}
