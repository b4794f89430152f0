// Stand-in for the missing platform: hierarchy definitions, nodes and views over the entity tree.
namespace FendaVia.Em2s.Hierarchies;

public class HierarchyDefinition
{
    public HierarchyDefinition(string name) => Name = name;

    public string Name { get; }

    public override string ToString() => Name;
}

public enum HierarchyLevel
{
    /// <summary>The direct children of the node.</summary>
    Zero,

    /// <summary>Every node below the node.</summary>
    Descendants
}

public class HierarchyNode
{
    public Guid Id { get; init; }

    public string Name { get; init; }

    public HierarchyDefinition Hierarchy { get; init; }

    public HierarchyNode Parent { get; set; }

    public HierarchyNode RelevantParent => Parent;

    public List<HierarchyNode> Children { get; } = [];

    public IEnumerable<KeyValuePair<string, object>> Attributes { get; init; } = [];

    public string GetNodePath() => Parent == null ? Name : $"{Parent.GetNodePath()}/{Name}";

    public override string ToString() => Name;
}

public class EntityHierarchyNode : HierarchyNode
{
    public EntityBase Entity { get; init; }
}

public class VirtualRootHierarchyNode : HierarchyNode
{
}

/// <summary>Decides which nodes a view shows; the default view shows every node.</summary>
public interface IHierarchyView
{
    bool Includes(HierarchyNode node) => true;
}

public class HierarchyNodeView
{
    private readonly IEnumerable<HierarchyNodeView> children;

    public HierarchyNodeView(HierarchyNode node, IHierarchyView view)
        : this(node, node.Children.Where(c => view == null || view.Includes(c)).Select(c => new HierarchyNodeView(c, view)).ToList())
    {
    }

    private HierarchyNodeView(HierarchyNode node, IEnumerable<HierarchyNodeView> children)
    {
        Node = node;
        this.children = children;
    }

    public Guid Id => Node.Id;

    public string Name => Node.Name;

    public HierarchyNode Node { get; }

    public HierarchyDefinition Hierarchy => Node.Hierarchy;

    public IEnumerable<HierarchyNodeView> Children => children;

    public static HierarchyNodeView CreateFrom(HierarchyNodeView view, IEnumerable<HierarchyNodeView> children) => new(view.Node, children?.ToList() ?? view.children);

    public IEnumerable<HierarchyNodeView> FlattenHierarchyNodeViews() => new[] { this }.Concat(children.SelectMany(c => c.FlattenHierarchyNodeViews()));

    public HierarchyNodeView FindEntity(Guid entityId) => FlattenHierarchyNodeViews().FirstOrDefault(v => v.Node is EntityHierarchyNode e && e.Entity?.Id == entityId);

    public IEnumerable<IEntityBase> SelectEntities(Type type) => FlattenHierarchyNodeViews().Select(v => (v.Node as EntityHierarchyNode)?.Entity).Where(e => e != null && type.IsInstanceOfType(e));

    public IEnumerable<T> SelectEntities<T>(HierarchyLevel level)
    {
        var views = level == HierarchyLevel.Zero ? children : children.SelectMany(c => c.FlattenHierarchyNodeViews());
        return views.Select(v => (v.Node as EntityHierarchyNode)?.Entity).OfType<T>();
    }

    public override string ToString() => Name;
}

public interface IHierarchyService
{
    HierarchyDefinition GetDefinition(string name);

    HierarchyNodeView GetRootNode(HierarchyDefinition definition, IHierarchyView view);

    HierarchyNodeView GetNode(HierarchyDefinition definition, Guid nodeId, IHierarchyView view);

    HierarchyNodeView GetNode(HierarchyDefinition definition, Guid nodeId);
}
