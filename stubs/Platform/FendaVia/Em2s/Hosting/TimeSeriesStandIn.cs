// Stand-in for the missing platform: the time-series store's services (data container, comments, units, properties, compute engine).
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Hosting;

public class TimeSeriesDataContainerManager : ITimeSeriesDataContainerManager
{
    private static readonly TimeSeriesDataContainer DefaultContainer = new();

    public Task<TimeSeriesDataContainer> GetDefaultAsync() => Task.FromResult(DefaultContainer);
}

public class DataSamplesCommentManager : IDataSamplesCommentManager
{
    public Task<DataSamplesComments> FindAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentCriteria criteria) => throw new NotImplementedException();

    public Task AddAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentCreation creation) => throw new NotImplementedException();

    public Task DeleteAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentDeletion deletion) => throw new NotImplementedException();
}

public class FormattedDataSampleConverter : IFormattedDataSampleConverter
{
    public double? ConvertToReferenceUnitValue(TimeSeriesBase<double> timeSeries, double? value) => throw new NotImplementedException();
}

public class TimeSeriesManager : ITimeSeriesManager
{
    public Task<TimeSeriesProperties> GetPropertiesAsync(ScalarTimeSeries timeSeries) => throw new NotImplementedException();
}

/// <summary>The compute engine stand-in.</summary>
public class ExecutionContext : IExecutionContext
{
    private readonly IServiceProvider serviceProvider;

    public ExecutionContext(IServiceProvider serviceProvider) => this.serviceProvider = serviceProvider;

    public IComputeDispatcher StartComputeSession(ILogger logger, bool deletePreviousDataSamples = false) => throw new NotImplementedException();

    public T GetService<T>() => serviceProvider.GetService<T>();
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
        .AddSingleton<IExecutionContext, ExecutionContext>()
        .AddSingleton<IDataSourceProviderManager, DataSourceProviderManager>();
}
