/*
 * Answers hierarchy-node queries from the web API by turning hierarchy views into
 * HierarchyNodeModel arrays. GetNodes picks starting nodes through GetHierarchyNodes (a search,
 * the root level, or a parent's children), may de-duplicate them, and, when a target node is
 * given, collapses every branch not leading to it. FilterEntityIds instead places scalar data
 * sources in the hierarchy. Both end in BuildHierarchyNodeModels, where each translated node is
 * enriched by every configured filter, first the node and then its data source.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy
{
    internal class HierarchyControllerService : IHierarchyControllerService
    {
        private readonly IHierarchyService hierarchyService;
        /// <summary>
        /// Handed to each enrich context so filters can resolve services while they enrich.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        private readonly IHierarchySearchService hierarchySearchService;
        private readonly IHierarchyViewFactory hierarchyViewFactory;
        private readonly HierarchyNodeViewTranslator translator;
        private readonly HierarchyNodeFiltersFactory filtersFactory;
        private readonly DataSourceContextFactory dataSourceContextFactory;

        public HierarchyControllerService(IHierarchyService hierarchyService, IServiceProvider serviceProvider, IHierarchySearchService hierarchySearchService, IHierarchyViewFactory hierarchyViewFactory, HierarchyNodeViewTranslator translator, HierarchyNodeFiltersFactory filtersFactory, DataSourceContextFactory dataSourceContextFactory)
        {
            this.hierarchyService = hierarchyService;
            this.serviceProvider = serviceProvider;
            this.hierarchySearchService = hierarchySearchService;
            this.hierarchyViewFactory = hierarchyViewFactory;
            this.translator = translator;
            this.filtersFactory = filtersFactory;
            this.dataSourceContextFactory = dataSourceContextFactory;
        }

        /// <summary>
        /// GetHierarchyNodes is a lazy iterator, so a missing hierarchy throws
        /// HierarchyNotFoundException only when the nodes are enumerated, which still happens
        /// inside this call.
        /// </summary>
        public IReadOnlyList<HierarchyNodeModel> GetNodes(NodesQueryCriteria criteria)
        {
            var hierarchyNodeFilters = filtersFactory.GetHierarchyNodeFilters(criteria.HierarchyName);
            var viewContext = criteria.Context ?? HierarchyViewContext.Default;
            var translationContext = translator.CreateTranslationContext(criteria.HierarchyName, viewContext);
            // A target node forces eager loading, so the rebuilt path down to it is translated
            // together with its children.
            var loadMode = criteria.TargetNodeId == null ? criteria.LoadMode : HierarchyLoadMode.Eager;

            var nodes = GetHierarchyNodes(criteria);

            // Applied whenever search criteria exist, even though GetHierarchyNodes only searches
            // when all three sub-criteria are set; the first node with each id is kept.
            if (criteria.SearchCriteria != null)
            {
                nodes = nodes.DistinctBy(n => n.Id);
            }

            if (criteria.TargetNodeId != null)
            {
                nodes = CollapseNodesExceptThoseThatLeadToTargetNode(nodes, criteria.TargetNodeId.Value);
            }

            return BuildHierarchyNodeModels(loadMode, nodes, hierarchyNodeFilters, viewContext, translationContext);
        }

        /// <summary>
        /// Only ScalarDataSource entries are located. Other source types and sources not found in
        /// the hierarchy are dropped, and results keep the order of sources with no de-duplication.
        /// </summary>
        public IReadOnlyList<HierarchyNodeModel> FilterEntityIds(string hierarchyName, Guid? nodeId, DataSource[] sources)
        {
            var dataSourceHierarchyContext = dataSourceContextFactory.Create(nodeId, hierarchyName);
            var nodes = new List<HierarchyNodeView>();

            foreach (var source in sources.OfType<ScalarDataSource>())
            {
                var node = source.LocateInHierarchy(dataSourceHierarchyContext);
                if (node != null)
                    nodes.Add(node);
            }

            var hierarchyNodeFilters = filtersFactory.GetHierarchyNodeFilters(hierarchyName);
            var translationContext = translator.CreateTranslationContext(hierarchyName, HierarchyViewContext.Default);

            return BuildHierarchyNodeModels(HierarchyLoadMode.Lazy, nodes, hierarchyNodeFilters, HierarchyViewContext.Default, translationContext);
        }


        /// <summary>
        /// ToArray enumerates the nodes exactly once, so deferred lookups and their exceptions
        /// happen here. The callback runs for each model the translator builds, eager descendants
        /// included.
        /// </summary>
        private HierarchyNodeModel[] BuildHierarchyNodeModels(HierarchyLoadMode loadMode, IEnumerable<HierarchyNodeView> nodes, IReadOnlyCollection<HierarchyNodeFilterBase> filters, HierarchyViewContext viewContext, HierarchyNodeTranslationContext translationContext)
        {
            return nodes.Select(node =>
            {
                var translated = translator.TranslateToModel(node, translationContext, loadMode, (result) =>
                {
                    EnrichNode(filters, result, viewContext);                        
                    EnrichDataSource(filters, result, viewContext);
                });

                return translated.HierarchyNodeModel;
            }).ToArray();
        }

        /// <summary>
        /// Depth-first walk with an explicit stack; each entry carries its node's ancestors keyed
        /// by id, excluding the node itself. Example: R has children A and B, A has child T;
        /// popping T stores path {R, A}, then B and T become childless copies, A is rebuilt with
        /// [T], and R with [A, B].
        /// </summary>
        private static IEnumerable<HierarchyNodeView> CollapseNodesExceptThoseThatLeadToTargetNode(IEnumerable<HierarchyNodeView> nodes, Guid targetNodeId)
        {
            var stack = new Stack<(HierarchyNodeView node, Dictionary<Guid, HierarchyNodeView> pathToNode)>();
            var topLevelNodeIds = new HashSet<Guid>();

            foreach (var node in nodes)
            {
                stack.Push((HierarchyNodeView.CreateFrom(node, null), new Dictionary<Guid, HierarchyNodeView>()));
                topLevelNodeIds.Add(node.Id);
            }

            var mapNodes = new Dictionary<Guid, HierarchyNodeView>();
            Dictionary<Guid, HierarchyNodeView>? pathToNode = null;

            while (stack.Count > 0)
            {
                var (topNode, currentPath) = stack.Pop();

                mapNodes[topNode.Id] = topNode;

                if (topNode.Id == targetNodeId)
                {
                    pathToNode = currentPath;

                    // Nothing below the target is pushed, but the walk goes on so other branches
                    // still reach mapNodes; if the target id occurs twice, the last one popped
                    // sets the path.
                    continue;
                }

                foreach (var child in topNode.Children)
                {
                    var newPath = new Dictionary<Guid, HierarchyNodeView>(currentPath) { [topNode.Id] = topNode };

                    stack.Push((child, newPath));
                }
            }

            // Target not found: every top-level node comes back with no children.
            if (pathToNode == null)
            {
                return topLevelNodeIds.Select(id => HierarchyNodeView.CreateFrom(mapNodes[id], Array.Empty<HierarchyNodeView>()));
            }

            // Everything off the path, the target included, becomes a childless copy, so only the
            // target's ancestors stay expanded.
            foreach (var nodeId in mapNodes.Keys.Where(id => pathToNode?.ContainsKey(id) != true))
            {
                mapNodes[nodeId] = HierarchyNodeView.CreateFrom(mapNodes[nodeId], Array.Empty<HierarchyNodeView>());
            }

            // Walks from the target's parent up to the top, relying on the dictionary enumerating
            // in insertion order; rebuilding deepest first lets each ancestor pick up its already
            // rebuilt child. Every child of a path node was visited, so mapNodes[c.Id] always
            // finds it.
            foreach (var node in pathToNode.Values.Reverse())
            {
                mapNodes[node.Id] = HierarchyNodeView.CreateFrom(node, node.Children.Select(c => mapNodes[c.Id]));
            }

            return topLevelNodeIds.Select(id => mapNodes[id]);
        }

        /// <summary>
        /// A null node or null attributes give an empty collection; TryAdd keeps the first value
        /// for a repeated key.
        /// </summary>
        private static ObjectAttributes GetDefaultHierarchyNodeAttributes(HierarchyNode node)
        {
            var attributes = new ObjectAttributes();

            if (node?.Attributes == null)
                return attributes;

            foreach (var kv in node.Attributes)
            {
                attributes.TryAdd(kv.Key, kv.Value);
            }

            return attributes;
        }

        private IEnumerable<HierarchyNodeView> GetHierarchyNodes(NodesQueryCriteria criteria)
        {
            var hierarchy = hierarchyService.GetDefinition(criteria.HierarchyName);

            if (hierarchy == null)
                throw new HierarchyNotFoundException(string.Format(ResourcesUI.HierarchyNotFoundException, criteria.HierarchyName));

            // The search service runs only when search criteria and all of its attribute, text and
            // type criteria are set; otherwise the query browses by parent.
            if (criteria.SearchCriteria != null && criteria.SearchCriteria.AttributesCriteria != null
                && criteria.SearchCriteria.TextCriteria != null && criteria.SearchCriteria.TypesCriteria != null)
            {
                foreach (var node in hierarchySearchService.SearchEntitiesInHierarchy(criteria))
                    yield return node;
            }
            else
            {
                var view = hierarchyViewFactory.Create(new HierarchyViewCreateOptions(hierarchy, criteria.HierarchyView));

                if (!criteria.ParentNodeId.HasValue)
                {
                    var root = hierarchyService.GetRootNode(hierarchy, view);
                    if (root == null)
                        yield break;

                    // A virtual root is not returned itself; its children become the top-level
                    // nodes.
                    if (root.Node is VirtualRootHierarchyNode)
                    {
                        foreach (var child in root.Children)
                            yield return child;
                    }
                    else
                        yield return root;

                }
                else
                {
                    var parent = hierarchyService.GetNode(hierarchy, criteria.ParentNodeId.Value, view);
                    if (parent == null)
                        yield break;

                    // A null IncludeParent counts as false; when true, only the parent is
                    // returned, without its children.
                    if (criteria.IncludeParent.GetValueOrDefault())
                    {
                        yield return parent;
                        yield break;
                    }
                    else
                    {
                        foreach (var child in parent.Children)
                            yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Models without a data source are skipped. Filters run in collection order against one
        /// shared context, then the collected tags and attributes are appended to the model's data
        /// source.
        /// </summary>
        private void EnrichDataSource(IReadOnlyCollection<HierarchyNodeFilterBase> filters, HierarchyNodeTranslationResult result, HierarchyViewContext viewContext)
        {
            if (result.HierarchyNodeModel.DataSource == null)
            {
                return;
            }

            var context = new DataSourceEnrichContext(serviceProvider, viewContext);

            foreach (var filter in filters)
            {
                filter.EnrichDataSource(result.HierarchyNode, context);
            }

            result.HierarchyNodeModel.DataSource?.Tags.AddRange(context.Tags);

            foreach (var kv in context.Attributes)
            {
                result.HierarchyNodeModel.DataSource?.Attributes.Add(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Unlike the data-source step, this context starts from a copy of the node's own
        /// attributes, so filters begin with them; what the filters gather is then added to the
        /// model.
        /// </summary>
        private void EnrichNode(IReadOnlyCollection<HierarchyNodeFilterBase> filters, HierarchyNodeTranslationResult result, HierarchyViewContext viewContext)
        {
            var context = new HierarchyNodeEnrichContext(serviceProvider, viewContext, GetDefaultHierarchyNodeAttributes(result.HierarchyNode));

            foreach (var filter in filters)
            {
                filter.EnrichNode(result.HierarchyNode, context);
            }

            result.HierarchyNodeModel.Tags.AddRange(context.Tags);

            foreach (var kv in context.Attributes)
            {
                result.HierarchyNodeModel.Attributes.AddAttribute(kv.Key, kv.Value);
            }
        }
    }
}
