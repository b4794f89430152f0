// Stand-in for the missing platform: the hierarchy module's names, views and registrations.
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Hierarchy;

/// <summary>
/// Provides the hierarchy names, view settings and node types, and the Hierarchy feature. Its
/// configure callback runs at once on the context's service collection. Each translator or filter
/// registration adds a singleton record, naming the hierarchy and the types, plus a transient
/// registration of the handler type.
/// </summary>
public static class DefaultHierarchyDefinitions
{
    public const string NavigationHierarchy = "Navigation";
    public const string WorkspaceHierarchy = "Workspace";
    public const string UserManagementHierarchy = "UserManagement";
}

public enum HierarchyLoadMode
{
    Lazy,
    Eager
}

/// <summary>What the client shows the hierarchy for (its time, and the culture to show names in).</summary>
public class HierarchyViewContext
{
    public static HierarchyViewContext Default { get; } = new();

    public DateTime? Time { get; set; }

    public string Culture { get; set; }
}

/// <summary>A node of the workspace hierarchy, which shows every entity, time series included.</summary>
public class WorkspaceEntityHierarchyNode : EntityHierarchyNode
{
    public bool IsScalarTimeSeries => Entity is FendaVia.Em2s.TimeSeries.ScalarTimeSeries;

    public string EntityPropertyDisplayName { get; init; }
}

public class HierarchyViewCreateOptions
{
    public HierarchyViewCreateOptions(HierarchyDefinition definition, string viewName = null)
    {
        Definition = definition;
        ViewName = viewName;
    }

    public HierarchyDefinition Definition { get; }

    public string ViewName { get; }
}

public interface IHierarchyViewFactory
{
    IHierarchyView Create(HierarchyViewCreateOptions options);
}

/// <summary>A view that shows every node and hands the ids of a node and its descendants to a callback.</summary>
public class NodeHierarchyExtractor : IHierarchyView
{
    private readonly Action<ICollection<Guid>> onExtracted;

    public NodeHierarchyExtractor(Guid nodeId, Action<ICollection<Guid>> onExtracted)
    {
        this.onExtracted = onExtracted;
    }

    public void Extract(HierarchyNodeView node) => onExtracted(node.FlattenHierarchyNodeViews().Select(v => v.Id).Distinct().ToList());
}

public sealed record HierarchyNodeTranslatorRegistration(string HierarchyName, Type NodeType, Type TranslatorType);

public sealed record HierarchyNodeFilterRegistration(string HierarchyName, Type FilterType);

public class HierarchyOptions
{
    private readonly IServiceCollection services;

    public HierarchyOptions(IServiceCollection services) => this.services = services;

    public HierarchyOptions RegisterHierarchyNodeTranslator<TNode, TTranslator>(string hierarchyName) where TNode : HierarchyNode where TTranslator : class
    {
        services.AddSingleton(new HierarchyNodeTranslatorRegistration(hierarchyName, typeof(TNode), typeof(TTranslator)));
        services.AddTransient<TTranslator>();
        return this;
    }

    public HierarchyOptions RegisterHierarchyNodeFilter<TFilter>(string hierarchyName) where TFilter : class
    {
        services.AddSingleton(new HierarchyNodeFilterRegistration(hierarchyName, typeof(TFilter)));
        services.AddTransient<TFilter>();
        return this;
    }
}

public static class HierarchyFeatureExtensions
{
    public static Features Hierarchy(this Features features, Action<HierarchyOptions> configure)
    {
        configure(new HierarchyOptions(features.Services));
        return features;
    }
}
