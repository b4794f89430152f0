/*
 * Carries a dashboard generation request: the hierarchy node, the key that picks the generator,
 * and free-form string attributes.
 */
namespace Lordetro.Em2s.Application.Web.API.Dashboard;

public class GenerateDashboardCommand(Guid hierarchyNodeId, string generatorKey)
{
    public Guid HierarchyNodeId { get; } = hierarchyNodeId;
    public Dictionary<string, string> Attributes { get; init; } = new Dictionary<string, string>();
    public string GeneratorKey { get; } = generatorKey;
}
