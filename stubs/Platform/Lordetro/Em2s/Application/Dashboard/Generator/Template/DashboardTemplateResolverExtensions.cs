// Stand-in for the missing platform: finds the template resolver registered under a key, else the unnamed one.
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template;

public static class DashboardTemplateResolverExtensions
{
    public static T ResolveDashboardTemplateResolver<T>(this IServiceProvider serviceProvider, string resolverKey)
    {
        var registrations = serviceProvider.GetServices<DashboardTemplateResolverRegistration>().Where(r => r.ResolverType == typeof(T)).ToList();
        var registration = registrations.FirstOrDefault(r => r.Name != null && string.Equals(r.Name, resolverKey, StringComparison.OrdinalIgnoreCase))
            ?? registrations.FirstOrDefault(r => r.Name == null)
            ?? throw new InvalidOperationException($"No {typeof(T).Name} is registered under the key '{resolverKey}'.");
        return (T)serviceProvider.GetRequiredService(registration.ImplementationType);
    }
}
