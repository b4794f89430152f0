/*
 * Decides whether a dashboard may be edited by asking a default handler first and then each
 * registered handler in turn. The first one that reports read-only ends the check with true. False
 * comes back only when none does.
 */
using Lordetro.Em2s.Application.Dashboard;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

class DashboardReadOnlyEvaluator : IDashboardReadOnlyEvaluator {
    private IEnumerable<IDashboardReadOnlyHandler> readOnlyHandlers;
    private DefaultDashboardReadOnlyHandler defaultDashboardReadOnlyHandler;

    public DashboardReadOnlyEvaluator(IEnumerable<IDashboardReadOnlyHandler> readOnlyHandlers, DefaultDashboardReadOnlyHandler defaultDashboardReadOnlyHandler) {
        this.readOnlyHandlers = readOnlyHandlers;
        this.defaultDashboardReadOnlyHandler = defaultDashboardReadOnlyHandler;
    }

    public async Task<bool> IsReadOnlyAsync(IAquavizDashboardInfo dashboard, CancellationToken cancellationToken = default) {
        // The default handler is called without the cancellation token.
        if (await defaultDashboardReadOnlyHandler.IsReadOnlyAsync(dashboard)) {
            return true;
        }
        foreach (IDashboardReadOnlyHandler readOnlyHandler in readOnlyHandlers) {
            if (await readOnlyHandler.IsReadOnlyAsync(dashboard, cancellationToken) == true) {
                return true;
            }
        }
        return false;
    }

}
