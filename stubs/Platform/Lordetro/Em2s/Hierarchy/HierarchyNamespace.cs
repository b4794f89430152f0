// Stand-in for the missing platform: hierarchy namespace (the module imports it; nothing of it is used).
namespace Lordetro.Em2s.Hierarchy;

internal static class HierarchyNamespace
{
}
