// Stand-in for the missing platform: the data-sources feature, which ties data sources to their edit handlers.
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.TimeSeries;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.DataSources;

/// <summary>The edit handler of the scalar data sources of <see cref="DataSourceType"/>.</summary>
public sealed record ScalarDataSourceDataEditHandlerRegistration(Type DataSourceType, Type HandlerType);

public class DataSourcesOptions
{
    private readonly IServiceCollection services;

    public DataSourcesOptions(IServiceCollection services) => this.services = services;

    public DataSourcesOptions RegisterScalarDataSourceDataEditHandler<TSource, THandler>() where TSource : ScalarDataSource where THandler : class, IScalarDataSourceDataEditHandler
    {
        services.AddSingleton(new ScalarDataSourceDataEditHandlerRegistration(typeof(TSource), typeof(THandler)));
        services.AddTransient<THandler>();
        return this;
    }
}

public static class DataSourcesFeatureExtensions
{
    public static Features DataSources(this Features features, Action<DataSourcesOptions> configure)
    {
        configure(new DataSourcesOptions(features.Services));
        return features;
    }
}
