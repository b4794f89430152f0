/*
 * Provides two registration helpers. One adds the menu service as a singleton. The other checks
 * its arguments for null, then adds the application settings singleton and
 * WebApplicationTimeService.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Menu;
using Lordetro.Em2s.Application.Web.API.Settings;

namespace Microsoft.Extensions.DependencyInjection
{
    internal static class MenuSetupExtensions
    {
        internal static IServiceCollection AddMenuService(this IServiceCollection services)
        {
            services.AddSingleton<IMenuService, MenuService>();
            return services;
        }

        internal static IServiceCollection AddApplicationSettingsService(this IServiceCollection services, IConfiguration configuration)
        {
            ValidationHelper.IsNotNull(services, nameof(services));
            ValidationHelper.IsNotNull(configuration, nameof(configuration));

            services.AddSingleton<IApplicationSettingsService, ApplicationSettingsService>();
            // Registered as transient, so each resolution creates a new WebApplicationTimeService.
            services.AddTransient<WebApplicationTimeService>();
            return services;
        }
    }
}
