// Stand-in for the missing platform: the shell feature (menus and user settings) that modules configure.
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Shell;

public class MenusOptions
{
    public MenusOptions(IServiceCollection services, IConfiguration configuration)
    {
        Services = services;
        Configuration = configuration;
    }

    public IServiceCollection Services { get; }

    public IConfiguration Configuration { get; }

    /// <summary>Registers the provider once, as a singleton, under each interface it implements.</summary>
    public MenusOptions RegisterMenuProvider<T>() where T : class
    {
        Services.AddSingleton<T>();
        foreach (var contract in typeof(T).GetInterfaces())
        {
            Services.AddSingleton(contract, sp => sp.GetRequiredService<T>());
        }

        return this;
    }
}

public class UserSettingsOptions
{
    private readonly IServiceCollection services;

    public UserSettingsOptions(IServiceCollection services) => this.services = services;

    public UserSettingsOptions RegisterUserSettingCategory(UserSettingCategory category)
    {
        services.AddSingleton(category);
        return this;
    }
}

public class ShellOptions
{
    private readonly RuntimeInitializationContext context;

    public ShellOptions(RuntimeInitializationContext context) => this.context = context;

    public ShellOptions ConfigureMenus(Action<MenusOptions> configure)
    {
        configure(new MenusOptions(context.Services, context.Configuration));
        return this;
    }

    public ShellOptions ConfigureUserSettings(Action<UserSettingsOptions> configure)
    {
        configure(new UserSettingsOptions(context.Services));
        return this;
    }
}

public static class ShellFeatureExtensions
{
    public static Features Shell(this Features features, Action<ShellOptions> configure)
    {
        configure(new ShellOptions(features.Context));
        return features;
    }
}
