// Stand-in for the missing platform: runtime abstractions namespace (the module imports it; nothing of it is used).
namespace FendaVia.Em2s.Runtime.Abstractions;

internal static class RuntimeAbstractionsNamespace
{
}
