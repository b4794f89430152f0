/*
 * Adds a manageableProfiles attribute to each hierarchy node, listing the profile names the
 * current HTTP user may manage there. The lookup resolves the user from the request context,
 * reloads the node, and returns every profile for administrators; for other users it returns the
 * profiles aggregated from the node's ancestors through the user's per-node profile map. A missing
 * user, node or authorization info yields an empty array.
 */
using Microsoft.AspNetCore.Http;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.UserManagement;

/// <summary>
/// Defines what is exposed for each node while retrieving the user management hierarchy.
/// </summary>
internal class UserManagementNodePermissionEnricher : HierarchyNodeFilter<HierarchyNode>
{
    private const string ManageableProfilesAttributeKey = "manageableProfiles";

    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly IHierarchyService hierarchyService;
    private readonly IAuthorizationProvider authorizationProvider;
    private readonly IUserAuthorizationInfoProvider userAuthorizationInfoProvider;

    public UserManagementNodePermissionEnricher(
        IUserAuthorizationInfoProvider userAuthorizationInfoProvider,
        IHttpContextAccessor httpContextAccessor,
        IHierarchyService hierarchyService,
        IAuthorizationProvider authorizationProvider)
    {
        this.httpContextAccessor = httpContextAccessor;
        this.hierarchyService = hierarchyService;
        this.authorizationProvider = authorizationProvider;
        this.userAuthorizationInfoProvider = userAuthorizationInfoProvider;
    }

    protected override void OnEnrichNode(HierarchyNode node, IHierarchyNodeEnrichContext context)
    {
        // The enrich hook is synchronous, so the async lookup is run to completion before the
        // attribute is added.
        string[] manageableProfiles = AsyncHelper.RunSynchronously(() => GetManageableProfiles(node));
        context.Attributes.AddAttribute(ManageableProfilesAttributeKey, manageableProfiles);
    }

    private async Task<string[]> GetManageableProfiles(HierarchyNode node)
    {
        var user = httpContextAccessor.HttpContext?.User;
        // Without a request context or an authenticated name there is no user to judge, so no
        // profiles are exposed.
        if (user == null || string.IsNullOrEmpty(user.Identity?.Name))
        {
            return [];
        }

        // Permission aggregation is called on the node returned by the hierarchy service, not on
        // the node passed in.
        var foundNode = hierarchyService.GetNode(node.Hierarchy, node.Id);
        if (foundNode == null)
        {
            // the node should always exist at this point
            return [];
        }

        var currentUserAuthorizations = await userAuthorizationInfoProvider.GetUserAuthorizationInfoAsync(user);

        if (currentUserAuthorizations == null)
        {
            // the user should exist at this point
            return [];
        }

        var allProfiles = await this.authorizationProvider.GetProfilesAsync();

        // Administrators get every profile name, whatever the node.
        if (currentUserAuthorizations.IsAdministrator)
        {
            return allProfiles.Select(p => p.Name).ToArray();
        }

        // For other users, their profiles keyed by node id are aggregated along the node's
        // ancestors, and the names of the result are returned.
        var dictionary = currentUserAuthorizations.GetProfilesByNodeIdDictionary();
        var profiles = foundNode.GetAggregatedPermissionsFromAncestors(dictionary);
        return profiles.Select(p => p.Name).ToArray();
    }
}
