/*
 * Treats a dashboard as read-only exactly when the authorization checker says the current user
 * cannot edit the dashboard's hierarchy node.
 */
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Dashboard;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

internal class DefaultDashboardReadOnlyHandler
{
    private readonly IAuthorizationChecker authorizationChecker;

    public DefaultDashboardReadOnlyHandler(IAuthorizationChecker authorizationChecker)
    {
        this.authorizationChecker = authorizationChecker;
    }
    
    public async Task<bool> IsReadOnlyAsync(IAquavizDashboardInfo dashboard) =>
        !await authorizationChecker.CanEditDashboardAsync(dashboard.HierarchyNodeId);
}
