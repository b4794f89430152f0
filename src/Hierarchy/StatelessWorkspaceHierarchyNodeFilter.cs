/*
 * Enriches workspace hierarchy nodes with a tag that says whether entities can be edited from the
 * workspace. For a node the authorization checker allows configuring, the tag follows the
 * stateless feature flag; other nodes get no tag. The asynchronous checks run synchronously and
 * block the enrichment call until they finish.
 */
using Microsoft.FeatureManagement;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Settings;
using Lordetro.Em2s.Application.Web.API.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

internal class StatelessWorkspaceHierarchyNodeFilter : HierarchyNodeFilter<WorkspaceEntityHierarchyNode> {
    private readonly IFeatureManager featureManager;
    private readonly IAuthorizationChecker authorizationChecker;

    public StatelessWorkspaceHierarchyNodeFilter(IFeatureManager featureManager, IAuthorizationChecker authorizationChecker) {
        this.featureManager = featureManager;
        this.authorizationChecker = authorizationChecker;
    }

    protected override void OnEnrichNode(WorkspaceEntityHierarchyNode node, IHierarchyNodeEnrichContext context) {
        AsyncHelper.RunSynchronously(async () => {
            if (await authorizationChecker.CanConfigureEntitiesFromWorkspaceAsync(node.Id)) {
                var isStateLessEnabled = await featureManager.IsStatelessFeatureEnabledAsync();
                context.Tags.AllowEntityEditionFromWorkspace(isStateLessEnabled);
            }
        });
    }
}
