// Stand-in for the missing platform: the module base class and its hooks, called by the host.
using FendaVia.Em2s.Runtime;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationModuleAttribute : Attribute
{
    public ApplicationModuleAttribute(string name) => Name = name;

    public string Name { get; }
}

public abstract class ModuleBase
{
    public void Initialize(RuntimeInitializationContext context) => OnInitialize(context);

    public void ConfigureMvc(IMvcBuilder builder) => OnConfigureMvc(builder);

    public void MapEndpoints(IEndpointRouteBuilder builder) => OnMapEndpoints(builder);

    protected virtual void OnInitialize(RuntimeInitializationContext context)
    {
    }

    protected virtual void OnConfigureMvc(IMvcBuilder builder)
    {
    }

    protected virtual void OnMapEndpoints(IEndpointRouteBuilder builder)
    {
    }
}

public static class VersionedServiceCollectionExtensions
{
    /// <summary>Registers <typeparamref name="T"/> once, as a singleton.</summary>
    public static IServiceCollection AddVersioned<T>(this IServiceCollection services) where T : class
    {
        if (services.All(s => s.ServiceType != typeof(T)))
        {
            services.AddSingleton<T>();
        }

        return services;
    }
}
