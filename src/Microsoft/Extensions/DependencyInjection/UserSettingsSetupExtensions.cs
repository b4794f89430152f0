/*
 * Wires up user settings: a singleton cache and repository shared by all consumers, plus a
 * settings service created anew on each resolution.
 */
using Microsoft.Extensions.DependencyInjection;
using Lordetro.Em2s.Application.Settings;
using Lordetro.Em2s.Application.Web.API.Services.Settings;

namespace Microsoft.Extensions.DependencyInjection
{
    internal static class UserSettingsSetupExtensions
    {
        internal static IServiceCollection AddUserSettings(this IServiceCollection services)
        {
            // The repository is an in-memory implementation, so stored settings last only as long
            // as this one singleton instance.
            return services
                .AddSingleton<UserSettingsServiceCache>()
                .AddSingleton<Lordetro.Em2s.Application.Web.API.Settings.IUserSettingsRepository, Lordetro.Em2s.Application.Web.API.Settings.InMemoryUserSettingsRepository>()
                .AddTransient<IUserSettingsService, UserSettingsService>();
        }
    }
}
