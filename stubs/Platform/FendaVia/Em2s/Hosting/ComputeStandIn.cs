// Stand-in for the missing platform: the compute engine, which computes the series that have a compute method.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Hosting;

/// <summary>Starts compute sessions on the entity store.</summary>
public class ExecutionContext : IExecutionContext
{
    private readonly IServiceProvider serviceProvider;

    public ExecutionContext(IServiceProvider serviceProvider) => this.serviceProvider = serviceProvider;

    public IComputeDispatcher StartComputeSession(ILogger logger, bool deletePreviousDataSamples = false) =>
        new ComputeDispatcher(serviceProvider.GetRequiredService<EntityStore>(), logger, deletePreviousDataSamples);

    public T GetService<T>() => serviceProvider.GetService<T>();
}

/// <summary>
/// On flush, computes each appended series that has a compute method, then every series computed
/// from one already handled, over the appended interval.
/// </summary>
public sealed class ComputeDispatcher : IComputeDispatcher
{
    private readonly EntityStore entityStore;
    private readonly ILogger logger;
    private readonly bool deletePreviousDataSamples;
    private readonly List<(TimeSeriesBase TimeSeries, DateTime Start, DateTime End)> observed = [];

    public ComputeDispatcher(EntityStore entityStore, ILogger logger, bool deletePreviousDataSamples)
    {
        this.entityStore = entityStore;
        this.logger = logger;
        this.deletePreviousDataSamples = deletePreviousDataSamples;
    }

    public void AppendObservedCompute(DateTime startTime, DateTime endTime, TimeSeriesBase timeSeries) => observed.Add((timeSeries, startTime, endTime));

    public ComputeResults[] Flush()
    {
        var results = new List<ComputeResults>();
        var pending = new Queue<(TimeSeriesBase TimeSeries, DateTime Start, DateTime End)>(observed);
        var done = new HashSet<Guid>();
        observed.Clear();
        while (pending.TryDequeue(out var item))
        {
            if (item.TimeSeries is ScalarTimeSeries series && series.ComputeMethod is LinearComputeMethod method && done.Add(series.Id))
            {
                results.Add(Compute(series, method, item.Start, item.End));
            }

            foreach (var dependent in entityStore.GetAll<ScalarTimeSeries>().Where(s => s.ComputeMethod is LinearComputeMethod m && m.Inputs.Contains(item.TimeSeries.Id) && !done.Contains(s.Id)))
            {
                pending.Enqueue((dependent, item.Start, item.End));
            }
        }

        return results.ToArray();
    }

    public void Dispose()
    {
    }

    private ComputeResults Compute(ScalarTimeSeries series, LinearComputeMethod method, DateTime start, DateTime end)
    {
        if (deletePreviousDataSamples)
        {
            series.DeleteDataSamples(new DataSamplesDeletionCriteria(start, end));
        }

        var inputs = method.Inputs.Select(id => entityStore.GetEntity(id)).OfType<TimeSeriesBase<double>>()
            .Select(input => input.GetDataSamplesAsync(new IntervalTimeSeriesQuery(start, end)).GetAwaiter().GetResult().Where(s => !s.IsMissing && s.IsValid).ToList())
            .ToList();
        var samples = inputs.SelectMany(i => i).Select(s => s.Time).Distinct().OrderBy(t => t)
            .Select(time => new DataSample<double> { Time = time, Value = method.Factor * inputs.Sum(i => i.FirstOrDefault(s => s.Time == time)?.Value ?? 0) })
            .ToList();
        series.SaveDataSamplesAsync(samples).GetAwaiter().GetResult();
        series.LastComputeTime = DateTime.UtcNow;
        logger?.LogInformation("Computed {Count} samples of {TimeSeries} from {Start} to {End}", samples.Count, series.Name, start, end);
        return new ComputeResults(series, new FiniteIntervalTime(start, end));
    }
}

internal static class ComputeStandInServiceCollectionExtensions
{
    public static IServiceCollection AddComputeStandIn(this IServiceCollection services) => services.AddSingleton<IExecutionContext, ExecutionContext>();
}
