// Stand-in for the missing platform: core namespace (the module imports it; nothing of it is used).
namespace FendaVia.Em2s.Core;

internal static class CoreNamespace
{
}
