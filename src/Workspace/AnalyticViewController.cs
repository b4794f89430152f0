/*
 * Serves saved analytic views: get, delete, save, rename, and listing by navigation hierarchy
 * node. A private view is reachable only by its owner. Changing a public view requires
 * WorkspacePublicViewsEdition on the hierarchy node it sits on. GetViews collects the ids of a
 * node's subtree, loads the matching views, builds a pruned tree and marks on each node whether
 * the caller may manage public views there.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Identity;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    [ApiController]
    [Route(Constants.ApiRouteBase + "/AnalyticView")]
    [ApiExplorerSettings(GroupName = ApiGroupNames.WorkspaceV1)]
    public class AnalyticViewController : ControllerBase
    {
        private readonly IAnalyticViewService analyticViewService;
        private readonly IAuthorizationChecker authorizationChecker;
        private readonly IHierarchyService hierarchyService;
        private readonly IIdentityService identityService;
        private readonly ILogger<AnalyticViewController> logger;
        /// <summary>
        /// Resolved once in the constructor and reused by every GetViews call on this instance.
        /// </summary>
        private readonly HierarchyDefinition navigationHierarchyDefinition;

        public AnalyticViewController(ILogger<AnalyticViewController> logger,
                                      IAnalyticViewService analyticViewService,
                                      IIdentityService identityService,
                                      IAuthorizationChecker authorizationChecker,
                                      IHierarchyService hierarchyService)
        {
            this.logger = logger;
            this.analyticViewService = analyticViewService;
            this.identityService = identityService;
            this.authorizationChecker = authorizationChecker;
            this.hierarchyService = hierarchyService;
            this.navigationHierarchyDefinition = hierarchyService.GetDefinition(DefaultHierarchyDefinitions.NavigationHierarchy);
        }

        [HttpDelete("{id:guid}")]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        public async Task<ActionResult> DeleteView(Guid id)
        {
            logger.LogDebug("Deleting analytic view with id: {AnalyticViewId}", id);

            AnalyticView view = await analyticViewService.GetAsync(id);
            // A missing view gives 404 before any permission check is made.
            if (view == null)
                return this.NotFound();
            
            // The permission is checked on the stored view's node for every view, but the result
            // matters only when the view is public.
            bool canEditPublicViews = await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.WorkspacePublicViewsEdition, new SecurableHierarchyNode(view.HierarchyNodeId));
            // A public view needs the edition permission, and a private view needs the caller to
            // be its owner. For example, deleting another user's private view returns 403 even if
            // the caller holds the public-edition permission.
            if ((view.IsPublic && !canEditPublicViews) || (!view.IsPublic && view.Owner != identityService.CurrentUserId))
                return this.Forbid();

            await analyticViewService.DeleteAsync(id);
            return this.NoContent();
        }

        [HttpGet("{id:guid}")]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        public async Task<ActionResult<AnalyticView>> GetView(Guid id)
        {
            logger.LogDebug("Retrieving analytic view with id: {AnalyticViewId}", id);

            AnalyticView view = await analyticViewService.GetAsync(id);
            if (view == null)
                return this.NotFound();
            // Any public view is returned to any caller who reaches this action; a private view is
            // returned only to its owner.
            if (view.IsPublic == false && view.Owner != identityService.CurrentUserId)
                return this.Forbid();

            return view;
        }

        [HttpGet("all/{hierarchyNodeId:guid}")]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status200OK)]
        public async Task<ActionResult<AnalyticViewHierarchyNode>> GetViews(Guid hierarchyNodeId)
        {
            logger.LogDebug("Retrieving analytic views for hierarchy node id: {HierarchyNodeId}", hierarchyNodeId);

            List<Guid> allNodeIds = [];
            // The extractor is handed to GetNode, and its callback appends each batch of ids it
            // reports into allNodeIds. The list is filled only as a side effect of the GetNode
            // call below, so the query must be built after it.
            NodeHierarchyExtractor extractor = new(hierarchyNodeId, res => allNodeIds.AddRange(res));

            HierarchyNodeView node = hierarchyService.GetNode(navigationHierarchyDefinition, hierarchyNodeId, extractor);
            if (node == null)
                return this.NotFound();

            // Without ViewData on the node, the caller still gets a 200 with the node and an empty
            // view list, and children are left unset.
            if (!await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.ViewData, new SecurableHierarchyNode(node.Id)))
                return new AnalyticViewHierarchyNode()
                {
                    Views = [],
                    Node = node.Node
                };

            // How User and HierarchyNodeIds combine, for example own views versus public ones, is
            // decided by the repository.
            AnalyticViewQuery query = new()
            {
                User = identityService.CurrentUserId,
                HierarchyNodeIds = allNodeIds
            };

            IReadOnlyList<AnalyticView> views = await analyticViewService.GetAsync(query);
            // The tree is built and pruned first, then each remaining node is awaited for its
            // CanManagePublicView flag, one authorization call per node.
            return await node.GetAnalyticViewHierarchy(views)
                      .ConfigurePermission(authorizationChecker);
        }

        [HttpPost]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        public async Task<ActionResult<AnalyticView>> SaveView([Required] AnalyticView view)
        {
            this.logger.LogDebug("Saving analytic view with id: {AnalyticViewId}", view.Id);

            // A null result means the id is not stored yet, and the save is treated as a new view.
            AnalyticView storedView = await analyticViewService.GetAsync(view.Id);
            bool canEditPublicViews = await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.WorkspacePublicViewsEdition, new SecurableHierarchyNode(view.HierarchyNodeId));
            // Saving any view as public requires the permission on the node named in the request.
            if (!canEditPublicViews && view.IsPublic)
                return this.Forbid();

            if (storedView != null && storedView.IsPublic)
            {
                // When a public stored view is moved, permission is also needed on its old node.
                // For example, stored on node A and sent with node B, the caller needs the
                // permission on B (checked above) and on A (checked here); if the node is the
                // same, the earlier result is reused.
                canEditPublicViews = storedView.HierarchyNodeId == view.HierarchyNodeId
                  ? canEditPublicViews
                  : await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.WorkspacePublicViewsEdition, new SecurableHierarchyNode(storedView.HierarchyNodeId));
                if (!canEditPublicViews)
                    return this.Forbid();
            }

            // A stored private view can be overwritten only by its owner, even when the request
            // makes it public.
            if (storedView != null && (!storedView.IsPublic && storedView.Owner != identityService.CurrentUserId))
                return this.Forbid();

            // Any client-supplied owner is replaced by the caller, so a permitted user saving
            // someone else's public view becomes its owner.
            view.Owner = identityService.CurrentUserId;
            return await analyticViewService.SaveAsync(view);
        }

        [HttpPost("info")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        public async Task<ActionResult<AnalyticView>> SaveViewInfo([Required] AnalyticViewDescription viewInfo)
        {
            this.logger.LogDebug("Saving analytic view info with id: {AnalyticViewId}", viewInfo.Id);

            // Uses the same access rules as DeleteView on the stored view; only Name and
            // Description are taken from the request, and every other field keeps its stored
            // value.
            AnalyticView view = await analyticViewService.GetAsync(viewInfo.Id);
            if (view == null)
                return this.NotFound();

            bool canEditPublicViews = await authorizationChecker.IsGrantedAsync(PlatformHierarchicalPermissions.WorkspacePublicViewsEdition, new SecurableHierarchyNode(view.HierarchyNodeId));
            if ((view.IsPublic && !canEditPublicViews) || (!view.IsPublic && view.Owner != identityService.CurrentUserId))
                return this.Forbid();

            view.Name = viewInfo.Name;
            view.Description= viewInfo.Description;
            // Ownership moves to the caller here as well, just as in SaveView.
            view.Owner = identityService.CurrentUserId;

            return await analyticViewService.SaveAsync(view);
        }
    }
}
