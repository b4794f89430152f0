/*
 * Adds permission tags to each hierarchy node while the node filter enriches it. There is one tag
 * for each authorization check that passes for the node's id. Clients can then tell which
 * dashboard, public-view and comment actions the checker grants on that node.
 */
using Lordetro.Em2s.Application.Authorization;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal class NavigationNodePermissionEnricher : HierarchyNodeFilter<HierarchyNode>
{
    private readonly IAuthorizationChecker authorizationChecker;

    public NavigationNodePermissionEnricher(IAuthorizationChecker authorizationChecker)
    {
        this.authorizationChecker = authorizationChecker;
    }

    // This method must be synchronous as HierarchyNodeFilter is not able to handle asynchronous.
    protected override void OnEnrichNode(HierarchyNode node, IHierarchyNodeEnrichContext context)
    {
        // The five checks are awaited one after another inside a single blocking run, and tags are
        // added in a fixed order: access, edit, public views, view comments, manage comments. A
        // node that passes none of the checks gets no tags.
        AsyncHelper.RunSynchronously(async () =>
        {
            if (await authorizationChecker.CanAccessDashboardAsync(node.Id))
            {
                context.Tags.Add(NavigationNodeTags.DashboardAccess);
            }

            if (await authorizationChecker.CanEditDashboardAsync(node.Id))
            {
                context.Tags.Add(NavigationNodeTags.DashboardEdition);
            }

            if (await authorizationChecker.CanManageWorkspacePublicViewsAsync(node.Id))
            {
                context.Tags.Add(NavigationNodeTags.ManagePublicAnalyticViews);
            }

            if (await AuthorizationCheckerHelper.CanViewEntityCommentAsync(authorizationChecker, node.Id))
            {
                context.Tags.Add(NavigationNodeTags.ViewEntityComment);
            }

            if (await AuthorizationCheckerHelper.CanManageEntityCommentAsync(authorizationChecker, node.Id))
            {
                context.Tags.Add(NavigationNodeTags.ManageEntityComment);
            }
        });
    }
}
