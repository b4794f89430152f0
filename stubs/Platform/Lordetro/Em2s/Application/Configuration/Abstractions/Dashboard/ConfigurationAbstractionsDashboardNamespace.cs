// Stand-in for the missing platform: dashboard configuration abstractions namespace (the module imports it; nothing of it is used).
namespace Lordetro.Em2s.Application.Configuration.Abstractions.Dashboard;

internal static class ConfigurationAbstractionsDashboardNamespace
{
}
