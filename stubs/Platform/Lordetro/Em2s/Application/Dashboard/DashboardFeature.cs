// Stand-in for the missing platform: the dashboard feature (generators, keyed template resolvers, YAML template types and folders).
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Yaml;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;

namespace Lordetro.Em2s.Application.Dashboard;

/// <summary>The template resolvers registered through <see cref="DashboardOptions.RegisterDashboardTemplateResolver{TResolver, TImplementation}"/>.</summary>
public class DashboardTemplateResolversRegistration
{
}

public sealed record DashboardTemplateResolverRegistration(Type ResolverType, string Name, Type ImplementationType);

public class DashboardTemplateOptions
{
    public DashboardTemplateOptions(RuntimeInitializationContext context) => Context = context;

    public RuntimeInitializationContext Context { get; }

    public DashboardTemplateOptions RegisterYamlTemplateType<T>()
    {
        Context.Services.AddSingleton<IYamlSerializerType>(new YamlSerializerType(typeof(T)));
        return this;
    }

    public DashboardTemplateOptions RegisterDashboardTemplatePhysicalFiles(string[] folderPaths)
    {
        foreach (var folderPath in folderPaths)
        {
            var root = Path.GetFullPath(folderPath, AppContext.BaseDirectory);
            Context.Services.AddSingleton<IDashboardTemplateFileProvider>(new PhysicalDashboardTemplateFileProvider(new PhysicalFileProvider(root)));
        }

        return this;
    }

    private sealed record YamlSerializerType(Type Type) : IYamlSerializerType;

    private sealed record PhysicalDashboardTemplateFileProvider(IFileProvider FileProvider) : IDashboardTemplateFileProvider;
}

public class DashboardOptions
{
    private readonly RuntimeInitializationContext context;

    public DashboardOptions(RuntimeInitializationContext context) => this.context = context;

    public DashboardOptions RegisterDashboardGenerator<TGenerator>(string generatorKey) where TGenerator : class, IDashboardGenerator
    {
        context.Services.AddSingleton(new DashboardGeneratorRegistration { GeneratorKey = generatorKey, ImplementationType = typeof(TGenerator) });
        context.Services.AddTransient<TGenerator>();
        return this;
    }

    public DashboardOptions RegisterDashboardTemplateResolver<TResolver, TImplementation>(string name = null) where TImplementation : class, TResolver
    {
        context.Services.AddSingleton(new DashboardTemplateResolverRegistration(typeof(TResolver), name, typeof(TImplementation)));
        context.Services.AddTransient<TImplementation>();
        return this;
    }

    public DashboardOptions ConfigureDashboardTemplate(Action<DashboardTemplateOptions> configure)
    {
        configure(new DashboardTemplateOptions(context));
        return this;
    }
}

public static class DashboardFeatureExtensions
{
    public static Features Dashboard(this Features features, Action<DashboardOptions> configure)
    {
        configure(new DashboardOptions(features.Context));
        return features;
    }
}
