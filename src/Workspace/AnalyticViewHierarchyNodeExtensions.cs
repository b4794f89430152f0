/*
 * Turns a hierarchy node tree into an AnalyticViewHierarchyNode tree and attaches the views
 * grouped by HierarchyNodeId; views on nodes outside the tree are dropped. The walk is a
 * depth-first loop over an explicit stack, and each entry carries its own stack of ancestors.
 * Branches that end in a leaf without views are removed. ConfigurePermission then walks the result
 * and sets CanManagePublicView on every node.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public static class AnalyticViewHierarchyNodeExtensions
    {
        public static AnalyticViewHierarchyNode GetAnalyticViewHierarchy(this HierarchyNodeView node,
                                                                         IEnumerable<AnalyticView> views)
        {
            node.IsNotNull();

            Dictionary<Guid, AnalyticView[]> viewByNodeId =
                views.GroupBy(v => v.HierarchyNodeId)
                    .ToDictionary(g => g.Key, g => g.ToArray());

            var root = new AnalyticViewHierarchyNode()
            {
                Node = node.Node
            };

            // Each entry holds its own copy of the ancestor chain, with the nearest parent on top,
            // so pruning can climb back up without parent links.
            var stack = new Stack<(AnalyticViewHierarchyNode node, Stack<AnalyticViewHierarchyNode> parents)>();
            stack.Push((root, []));
            while (stack.Count > 0)
            {
                (AnalyticViewHierarchyNode current, Stack<AnalyticViewHierarchyNode> parents) = stack.Pop();

                current.Views = viewByNodeId.TryGetValue(current.Node.Id, out var nodeViews) ? nodeViews : [];
                current.Children = [];

                // A leaf without views is removed from its parent, and the climb continues while
                // each ancestor is left with no views and no children. For example, root R with
                // leaves A (no views) and B (2 views): B is popped first and kept, A is then
                // removed, giving R.Children = [B]. The root itself is never removed.
                if (current.Node.Children.Count == 0)
                {
                    while (parents.Count > 0)
                    {
                        AnalyticViewHierarchyNode parent = parents.Pop();
                        // Stops as soon as the current node is still useful. An ancestor whose
                        // unprocessed children are still in its list is kept for now, and a later
                        // leaf re-checks it.
                        if (current.Views.Length > 0 || current.Children.Count > 0)
                            break;
                        parent.Children.Remove(current);
                        current = parent;
                    }
                }
                else
                {
                    foreach (HierarchyNodeDto child in current.Node.Children)
                    {
                        var childNode = new AnalyticViewHierarchyNode()
                        {
                            Node = child
                        };
                        current.Children.Add(childNode);
                        // Stack<T>(IEnumerable) pushes in enumeration order, so reversing the
                        // top-first enumeration gives a copy with the same top. The current node
                        // is then pushed as the child's nearest parent.
                        var childParents = new Stack<AnalyticViewHierarchyNode>(parents.Reverse());
                        childParents.Push(current);
                        stack.Push((childNode, childParents));
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// Sets CanManagePublicView on this node and recursively on every child, one awaited
        /// authorization call per node and in order. It changes and returns the same instance.
        /// </summary>
        internal static async Task<AnalyticViewHierarchyNode> ConfigurePermission(this AnalyticViewHierarchyNode node,
                                                                                  IAuthorizationChecker authorizationChecker)
        {
            node.IsNotNull();

            var securable = new SecurableHierarchyNode(node.Node.Id);
            node.CanManagePublicView =
                await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.WorkspacePublicViewsEdition,
                                                          securable);
            // Children is null on a node that did not come from GetAnalyticViewHierarchy.
            if (node.Children != null)
            {
                foreach (AnalyticViewHierarchyNode childNode in node.Children)
                {
                    _ = await childNode.ConfigurePermission(authorizationChecker);
                }
            }

            return node;
        }
    }
}
