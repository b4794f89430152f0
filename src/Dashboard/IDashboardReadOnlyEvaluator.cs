/*
 * Decides asynchronously, and cancellably, whether a given dashboard must be treated as read-only.
 */
using System.Threading;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Dashboard;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

public interface IDashboardReadOnlyEvaluator
{
    Task<bool> IsReadOnlyAsync(IAquavizDashboardInfo dashboard, CancellationToken cancellationToken = default);
}
