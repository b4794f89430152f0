// Stand-in for the missing platform: the navigation, workspace and user management hierarchies over the entity tree.
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Hierarchy;

namespace FendaVia.Em2s.Hosting;

/// <summary>
/// Navigation and user management show sites and equipment; the workspace shows every entity.
/// A node's id is its entity's id; each hierarchy starts at a virtual root.
/// </summary>
public class HierarchyService : IHierarchyService
{
    private readonly Dictionary<string, (HierarchyDefinition Definition, HierarchyNode Root, Dictionary<Guid, HierarchyNode> Nodes)> hierarchies = new(StringComparer.OrdinalIgnoreCase);

    public HierarchyService(EntityStore entityStore)
    {
        Add(DefaultHierarchyDefinitions.NavigationHierarchy, entityStore, e => e is Site or Equipment, false);
        Add(DefaultHierarchyDefinitions.UserManagementHierarchy, entityStore, e => e is Site or Equipment, false);
        Add(DefaultHierarchyDefinitions.WorkspaceHierarchy, entityStore, _ => true, true);
    }

    public HierarchyDefinition GetDefinition(string name) => name != null && hierarchies.TryGetValue(name, out var hierarchy) ? hierarchy.Definition : null;

    public HierarchyNodeView GetRootNode(HierarchyDefinition definition, IHierarchyView view) => Find(definition, null, view);

    public HierarchyNodeView GetNode(HierarchyDefinition definition, Guid nodeId, IHierarchyView view) => Find(definition, nodeId, view);

    public HierarchyNodeView GetNode(HierarchyDefinition definition, Guid nodeId) => Find(definition, nodeId, null);

    private HierarchyNodeView Find(HierarchyDefinition definition, Guid? nodeId, IHierarchyView view)
    {
        if (definition == null || !hierarchies.TryGetValue(definition.Name, out var hierarchy))
        {
            return null;
        }

        var node = nodeId == null ? hierarchy.Root : hierarchy.Nodes.GetValueOrDefault(nodeId.Value);
        if (node == null)
        {
            return null;
        }

        var result = new HierarchyNodeView(node, view);
        (view as NodeHierarchyExtractor)?.Extract(result);
        return result;
    }

    private void Add(string name, EntityStore entityStore, Func<EntityBase, bool> shown, bool isWorkspace)
    {
        var definition = new HierarchyDefinition(name);
        var root = new VirtualRootHierarchyNode { Id = Guid.Empty, Name = name, Hierarchy = definition };
        var nodes = new Dictionary<Guid, HierarchyNode>();
        foreach (var entity in entityStore.Roots)
        {
            AddNode(entity, root);
        }

        hierarchies[name] = (definition, root, nodes);

        void AddNode(EntityBase entity, HierarchyNode parent)
        {
            if (!shown(entity))
            {
                return;
            }

            HierarchyNode node = isWorkspace
                ? new WorkspaceEntityHierarchyNode { Id = entity.Id, Name = entity.Name, Entity = entity, Hierarchy = definition, EntityPropertyDisplayName = entity is ScalarTimeSeries ? entity.Name : null }
                : new EntityHierarchyNode { Id = entity.Id, Name = entity.Name, Entity = entity, Hierarchy = definition };
            node.Parent = parent is VirtualRootHierarchyNode ? null : parent;
            parent.Children.Add(node);
            nodes[node.Id] = node;
            foreach (var child in entity.Children)
            {
                AddNode(child, node);
            }
        }
    }
}

/// <summary>A view that another module of the platform registers by name: the hierarchy without its data connectors.</summary>
public class AssetsHierarchyView : IHierarchyView
{
    public const string Name = "assets";

    public bool Includes(HierarchyNode node) => node is not EntityHierarchyNode { Entity: DataConnector };
}
