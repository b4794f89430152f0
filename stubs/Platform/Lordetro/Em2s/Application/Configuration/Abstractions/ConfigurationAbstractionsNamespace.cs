// Stand-in for the missing platform: configuration abstractions namespace (the module imports it; nothing of it is used).
namespace Lordetro.Em2s.Application.Configuration.Abstractions;

internal static class ConfigurationAbstractionsNamespace
{
}
