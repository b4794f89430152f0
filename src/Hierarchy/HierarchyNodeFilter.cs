/*
 * Lets filters add tags and attributes to hierarchy nodes and their data sources through context
 * objects. The typed base class calls a filter only for nodes of its own type. The factory
 * resolves the filters registered for a hierarchy name from the service provider, keeping
 * registration order. Extension methods write the workspace tag strings into a context's tag list.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

/// <summary>
/// Adds tags and attributes to the nodes of the hierarchy it is registered for.
/// </summary>
public abstract class HierarchyNodeFilterBase
{
    /// <summary>
    /// Each registered filter is called with the same context, so the tags and attributes of all
    /// filters for a node end up in one place.
    /// </summary>
    public abstract void EnrichNode(HierarchyNode node, HierarchyNodeEnrichContext context);

    /// <summary>
    /// Empty by default, so a filter overrides it only when it has something to add for data
    /// sources.
    /// </summary>
    public virtual void EnrichDataSource(HierarchyNode node, DataSourceEnrichContext context)
    {
    }
}

/// <summary>
/// A filter for the nodes of one kind; other nodes are left as they are.
/// </summary>
public abstract class HierarchyNodeFilter<TNode> : HierarchyNodeFilterBase where TNode : HierarchyNode
{
    public override void EnrichNode(HierarchyNode node, HierarchyNodeEnrichContext context)
    {
        // Any other node type, and a null node, is skipped without an error.
        if (node is TNode typedNode)
        {
            OnEnrichNode(typedNode, context);
        }
    }

    /// <summary>
    /// Gets the interface rather than the concrete context, so overrides see only these four
    /// members.
    /// </summary>
    protected virtual void OnEnrichNode(TNode node, IHierarchyNodeEnrichContext context)
    {
    }
}

public interface IHierarchyNodeEnrichContext
{
    IServiceProvider ServiceProvider { get; }

    HierarchyViewContext ViewContext { get; }

    List<string> Tags { get; }

    ObjectAttributes Attributes { get; }
}

public class HierarchyNodeEnrichContext : IHierarchyNodeEnrichContext
{
    /// <summary>
    /// Filters write into the attributes object passed in here, so the caller can read the results
    /// from it afterwards.
    /// </summary>
    public HierarchyNodeEnrichContext(IServiceProvider serviceProvider, HierarchyViewContext viewContext, ObjectAttributes attributes)
    {
        ServiceProvider = serviceProvider;
        ViewContext = viewContext;
        // A null input is replaced with an empty set, so filters never need to check for null.
        Attributes = attributes ?? new ObjectAttributes();
    }

    public IServiceProvider ServiceProvider { get; }

    public HierarchyViewContext ViewContext { get; }

    /// <summary>
    /// Starts empty for each context and is filled as the filters run.
    /// </summary>
    public List<string> Tags { get; } = [];

    public ObjectAttributes Attributes { get; }
}

public class DataSourceEnrichContext
{
    public DataSourceEnrichContext(IServiceProvider serviceProvider, HierarchyViewContext viewContext)
    {
        ServiceProvider = serviceProvider;
        ViewContext = viewContext;
    }

    public IServiceProvider ServiceProvider { get; }

    public HierarchyViewContext ViewContext { get; }

    /// <summary>
    /// Unlike the node context, this one creates its own attributes as well as its tags, so nothing
    /// is shared with the caller.
    /// </summary>
    public List<string> Tags { get; } = [];

    public ObjectAttributes Attributes { get; } = new();
}

/// <summary>
/// The filters of a hierarchy, in the order they were registered.
/// </summary>
internal class HierarchyNodeFiltersFactory
{
    private readonly IServiceProvider serviceProvider;
    private readonly IEnumerable<HierarchyNodeFilterRegistration> registrations;

    public HierarchyNodeFiltersFactory(IServiceProvider serviceProvider, IEnumerable<HierarchyNodeFilterRegistration> registrations)
    {
        this.serviceProvider = serviceProvider;
        this.registrations = registrations;
    }

    /// <summary>
    /// Hierarchy names match case-insensitively. Filters are resolved on every call, so their
    /// lifetime follows their container registration. An unregistered FilterType throws from
    /// GetRequiredService, and a type that is not a HierarchyNodeFilterBase throws
    /// InvalidCastException. ToList resolves all filters at once.
    /// </summary>
    public IReadOnlyCollection<HierarchyNodeFilterBase> GetHierarchyNodeFilters(string hierarchyName) =>
        registrations.Where(r => string.Equals(r.HierarchyName, hierarchyName, StringComparison.OrdinalIgnoreCase))
                     .Select(r => (HierarchyNodeFilterBase)serviceProvider.GetRequiredService(r.FilterType))
                     .ToList();
}

/// <summary>
/// The versions of the filter registrations; it changes when filters are registered after start.
/// </summary>
internal class VersionedHierarchyNodeFilters
{
    /// <summary>
    /// Starts at 0, and each Increment adds one.
    /// </summary>
    public int Version { get; private set; }

    public void Increment() => Version++;
}

/// <summary>
/// The indexer is used instead of Add, which would throw on an existing key.
/// </summary>
public static class HierarchyNodeAttributesExtensions
{
    /// <summary>
    /// Sets the attribute, replacing a value already there.
    /// </summary>
    public static void AddAttribute(this IDictionary<string, object> attributes, string key, object value) => attributes[key] = value;
}

/// <summary>
/// The tags that the workspace filters give nodes; clients match on these strings.
/// </summary>
public static class WorkspaceNodeTagsExtensions
{
    /// <summary>
    /// The stateless and data-administration variants are the base string with a suffix added.
    /// </summary>
    public const string EntityEditionFromWorkspace = "em2s.workspace.entity-edition";
    public const string StatelessEntityEditionFromWorkspace = "em2s.workspace.entity-edition.stateless";
    public const string TimeSeriesAnalyticView = "em2s.workspace.time-series.analytic-view";
    public const string TimeSeriesManualDataEntry = "em2s.workspace.time-series.manual-data-entry";
    public const string TimeSeriesDataEditionAndValidation = "em2s.workspace.time-series.data-edition-validation";
    public const string TimeSeriesDataAdministration = "em2s.workspace.time-series.data-administration";
    public const string TimeSeriesDataAdministrationWithDataSource = "em2s.workspace.time-series.data-administration.data-source";
    public const string TimeSeriesDataAdministrationWithCalculationMethod = "em2s.workspace.time-series.data-administration.calculation-method";

    /// <summary>
    /// Adds exactly one of the two edition tags, never both.
    /// </summary>
    public static void AllowEntityEditionFromWorkspace(this List<string> tags, bool isStateless) =>
        tags.Add(isStateless ? StatelessEntityEditionFromWorkspace : EntityEditionFromWorkspace);

    public static void AllowTimeSeriesAnalyticView(this List<string> tags) => tags.Add(TimeSeriesAnalyticView);

    public static void AllowTimeSeriesManualDataEntry(this List<string> tags) => tags.Add(TimeSeriesManualDataEntry);

    public static void AllowTimeSeriesDataEditionAndValidation(this List<string> tags) => tags.Add(TimeSeriesDataEditionAndValidation);

    /// <summary>
    /// For example, allow=true, withDataSource=true and withCalculationMethod=false adds
    /// TimeSeriesDataAdministration and TimeSeriesDataAdministrationWithDataSource. List.Add does
    /// not remove duplicates, so repeated calls add the same tags again.
    /// </summary>
    public static void AllowTimeSeriesDataAdministration(this List<string> tags, bool allow, bool withDataSource, bool withCalculationMethod)
    {
        // When allow is false, nothing is added, whatever the other two flags are.
        if (!allow)
        {
            return;
        }

        tags.Add(TimeSeriesDataAdministration);
        if (withDataSource)
        {
            tags.Add(TimeSeriesDataAdministrationWithDataSource);
        }

        if (withCalculationMethod)
        {
            tags.Add(TimeSeriesDataAdministrationWithCalculationMethod);
        }
    }
}
