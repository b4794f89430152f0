// Stand-in for the missing platform: connectors namespace (the module imports it; nothing of it is used).
namespace FendaVia.Em2s.Connectors;

internal static class ConnectorsNamespace
{
}
