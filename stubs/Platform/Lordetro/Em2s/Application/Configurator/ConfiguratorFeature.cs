// Stand-in for the missing platform: the configurator feature, which lets properties be attached to entities.
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Configurator;

/// <summary>Allows a <see cref="PropertyType"/> to be attached to entities of <see cref="OwnerType"/>.</summary>
public sealed record AttachedPropertyRegistration(Type OwnerType, Type PropertyType);

public class ConfiguratorOptions
{
    private readonly IServiceCollection services;

    public ConfiguratorOptions(IServiceCollection services) => this.services = services;

    public ConfiguratorOptions RegisterAttachedProperty<TOwner, TProperty>() where TOwner : EntityBase
    {
        services.AddSingleton(new AttachedPropertyRegistration(typeof(TOwner), typeof(TProperty)));
        return this;
    }
}

public static class ConfiguratorFeatureExtensions
{
    public static Features Configurator(this Features features, Action<ConfiguratorOptions> configure)
    {
        configure(new ConfiguratorOptions(features.Services));
        return features;
    }
}
