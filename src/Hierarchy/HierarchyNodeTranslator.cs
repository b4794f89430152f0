/*
 * Turns hierarchy nodes into API models. For each hierarchy and node, GetHierarchyNodeTranslator
 * picks a registered translator or falls back to the default one. Typed translators cast the
 * view's node to their type before translating. The default translator delegates to the
 * TranslateToModel extension, which builds id, name, type, icon and, for scalar time series, a
 * data source. The translation context supplies the services these steps need.
 */
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using Lordetro.Em2s.Configuration.Services;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

public interface IHierarchyNodeTranslationContext
{
    IHierarchyService HierarchyService { get; }

    IServiceProvider ServiceProvider { get; }

    HierarchyViewContext Context { get; }

    string HierarchyName { get; }

    IDataSourceProviderManager DataSourceProviderManager { get; }

    IEntitiesIconCssClassContainer EntitiesIconCssClassContainer { get; }
}

public class HierarchyNodeTranslationResult
{
    public HierarchyNodeTranslationResult(HierarchyNode hierarchyNode, HierarchyNodeModel hierarchyNodeModel)
    {
        HierarchyNode = hierarchyNode;
        HierarchyNodeModel = hierarchyNodeModel;
    }

    public HierarchyNode HierarchyNode { get; }

    public HierarchyNodeModel HierarchyNodeModel { get; }
}

public interface IHierarchyNodeTranslator
{
    HierarchyNodeModel TranslateToModel(HierarchyNodeView view, IHierarchyNodeTranslationContext context);
}

/// <summary>
/// Turns the nodes of one kind into models.
/// </summary>
public abstract class HierarchyNodeTranslator<TNode> : IHierarchyNodeTranslator where TNode : HierarchyNode
{
    /// <summary>
    /// The cast throws InvalidCastException when view.Node is not a TNode.
    /// </summary>
    public HierarchyNodeModel TranslateToModel(HierarchyNodeView view, IHierarchyNodeTranslationContext context) => OnTranslate((TNode)view.Node, context);

    protected abstract HierarchyNodeModel OnTranslate(TNode node, IHierarchyNodeTranslationContext context);
}

/// <summary>
/// Translates the nodes that no translator is registered for.
/// </summary>
internal class DefaultHierarchyNodeTranslator : HierarchyNodeTranslator<HierarchyNode>
{
    protected override HierarchyNodeModel OnTranslate(HierarchyNode node, IHierarchyNodeTranslationContext context) => node.TranslateToModel(context);
}

public static class HierarchyNodeTranslatorExtensions
{
    /// <summary>
    /// The translator registered for the hierarchy and the node's kind (or a kind it derives from), else the default one.
    /// </summary>
    public static IHierarchyNodeTranslator GetHierarchyNodeTranslator(this IServiceProvider serviceProvider, string hierarchyName, HierarchyNode node)
    {
        // The first matching registration wins, and names compare case-insensitively. If a
        // registration for a base type comes before one for a derived type, the base one is used
        // even for derived nodes.
        var registration = serviceProvider.GetServices<HierarchyNodeTranslatorRegistration>()
            .FirstOrDefault(r => string.Equals(r.HierarchyName, hierarchyName, StringComparison.OrdinalIgnoreCase) && r.NodeType.IsInstanceOfType(node));
        // Both the default translator and every registered TranslatorType must be in the
        // container, or GetRequiredService throws.
        return registration == null
            ? serviceProvider.GetRequiredService<DefaultHierarchyNodeTranslator>()
            : (IHierarchyNodeTranslator)serviceProvider.GetRequiredService(registration.TranslatorType);
    }

    /// <summary>
    /// The node's id, name, kind and icon, and for a scalar time series the data source that reads it.
    /// </summary>
    public static HierarchyNodeModel TranslateToModel(this HierarchyNode node, IHierarchyNodeTranslationContext context)
    {
        // For non-entity nodes, entity is null: Type is the node's runtime type name, and there is
        // no icon or data source. For an entity node holding a ScalarTimeSeries (or a subclass),
        // Type is the entity's class name, the icon comes from the container, and DataSource reads
        // the series by the entity's id.
        var entity = (node as EntityHierarchyNode)?.Entity;
        return new HierarchyNodeModel
        {
            Id = node.Id,
            Name = node.Name,
            Type = entity?.GetType().Name ?? node.GetType().Name,
            IconCssClass = entity == null ? null : context.EntitiesIconCssClassContainer.GetIconCssClass(entity),
            HasChildren = node.Children.Count > 0,
            DataSource = entity is ScalarTimeSeries ? new HierarchyNodeDataSourceModel { Source = new ScalarTimeSeriesDataSource(entity.Id) } : null
        };
    }
}
