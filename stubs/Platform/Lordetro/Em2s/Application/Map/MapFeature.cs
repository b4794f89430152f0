// Stand-in for the missing platform: the map feature, which registers map content providers and layer builders.
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Map;

public class MapOptions
{
    private readonly IServiceCollection services;

    public MapOptions(IServiceCollection services) => this.services = services;

    /// <summary>The provider answers the queries whose source type is the name of <typeparamref name="TSource"/>.</summary>
    public MapOptions RegisterMapContentProvider<TProvider, TSource>() where TProvider : class where TSource : class
    {
        services.AddSingleton(new MapContentProviderRegistration { MapSourceId = typeof(TSource).Name, MapContentProviderType = typeof(TProvider), MapSourceType = typeof(TSource) });
        services.AddScoped<TProvider>();
        return this;
    }

    /// <summary>The builder builds the layers whose configuration type is that of <typeparamref name="TConfiguration"/>.</summary>
    public MapOptions RegisterMapWidgetLayerBuilder<TBuilder, TConfiguration>() where TBuilder : class where TConfiguration : MapWidgetLayerConfigurationBase, new()
    {
        services.AddSingleton(new MapWidgetLayerBuilderRegistration { LayerTypeId = new TConfiguration().Type, Builder = typeof(TBuilder) });
        services.AddScoped<TBuilder>();
        return this;
    }
}

public static class MapFeatureExtensions
{
    public static Features Map(this Features features, Action<MapOptions> configure)
    {
        configure(new MapOptions(features.Services));
        return features;
    }
}
