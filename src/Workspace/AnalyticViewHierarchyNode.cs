/*
 * Node of the tree returned by GetViews: a hierarchy node, the views attached to it, its remaining
 * child nodes, and the caller's public-view permission at that node.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewHierarchyNode
    {
        public HierarchyNodeDto Node { get; set; }
        public AnalyticView[] Views { get; set; }
        public List<AnalyticViewHierarchyNode> Children { get; set; }
        public bool CanManagePublicView { get; set; }
    }
}
