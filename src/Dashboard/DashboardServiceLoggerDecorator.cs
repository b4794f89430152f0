/*
 * Wraps another IDashboardService and writes a debug log entry before and after each call,
 * serializing arguments and results as indented JSON. Every method awaits the inner call and
 * returns its result unchanged. If the inner service throws, the exception propagates and the
 * closing entry is not written. The messages are built before LogDebug is called, so the JSON
 * serialization runs even when debug logging is disabled.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard
{
    internal class DashboardServiceLoggerDecorator : IDashboardService
    {
        /// <summary>
        /// A single static options instance is shared by every call, so the serializer's
        /// per-options metadata cache is reused instead of rebuilt.
        /// </summary>
        private static readonly JsonSerializerOptions CachedOptions = new()
        {
            WriteIndented = true

        };

        private readonly IDashboardService dashboardServiceImplementation;
        /// <summary>
        /// Typed with DashboardService, so entries are logged under that category rather than the
        /// decorator's.
        /// </summary>
        private readonly ILogger<DashboardService> logger;


        public DashboardServiceLoggerDecorator(IDashboardService dashboardServiceImplementation,
            ILogger<DashboardService> logger)
        {
            this.dashboardServiceImplementation = dashboardServiceImplementation;
            this.logger = logger;
        }

        public async Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default)
        {
            logger.LogDebug($"Start deleting dashboard with id {id}");
            var result = await dashboardServiceImplementation.DeleteAsync(id, cancellationToken).ConfigureAwait(false);
            logger.LogDebug($"Dashboard with id {id} successfully deleted: {result}");
            return result;
        }


        public async Task<AquavizDashboard> GetAsync(Guid id, CancellationToken cancellationToken = default)
        {
            logger.LogDebug($"Getting dashboard with ID {id}");
            var result = await dashboardServiceImplementation.GetAsync(id, cancellationToken).ConfigureAwait(false);
            // A null result, such as an unknown id, serializes as the text null.
            logger.LogDebug($"Dashboard retrieved: " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }
        

        public async Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query,
            CancellationToken cancellationToken = default)
        {
            logger.LogDebug("Getting dashboard(s) with query : " + JsonSerializer.Serialize(query, CachedOptions) + " ");
            var result = await dashboardServiceImplementation.GetAsync(query, cancellationToken).ConfigureAwait(false);
            // Serializing enumerates the sequence. If the inner service returns a deferred query,
            // it is evaluated here and again by the caller.
            logger.LogDebug("Dashboard retrieved: " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }

        public async Task<IEnumerable<AquavizDashboardInfo>> GetDashboardsInfoAsync(Guid hierarchyNodeId,
            CancellationToken cancellationToken = default)
        {
            // A Guid serializes as a quoted string.
            logger.LogDebug("Getting dashboards by hierarchy node id : " + JsonSerializer.Serialize(hierarchyNodeId, CachedOptions) + " ");
            var result = await dashboardServiceImplementation.GetDashboardsInfoAsync(hierarchyNodeId, cancellationToken)
                .ConfigureAwait(false);
            logger.LogDebug("Dashboard retrieved: " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }

        public async Task<AquavizDashboard> LockDashboardAsync(Guid id, bool isLock,
            CancellationToken cancellationToken = default)
        {
            logger.LogDebug($"Setting lock state on dashboard {id}: {isLock}");
            var result = await dashboardServiceImplementation.LockDashboardAsync(id, isLock, cancellationToken)
                .ConfigureAwait(false);
            // Reached only when the lock change succeeded. The not-found and already-locked
            // exceptions skip this entry.
            logger.LogDebug("Dashboard with new lock state: " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }

        public async Task<AquavizDashboard> SaveAsync(AquavizDashboard dashboard,
            CancellationToken cancellationToken = default)
        {
            logger.LogDebug("Saving dashboard: " + JsonSerializer.Serialize(dashboard, CachedOptions));
            var result = await dashboardServiceImplementation.SaveAsync(dashboard, cancellationToken)
                .ConfigureAwait(false);
            logger.LogDebug("Saved dashboard: " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }

        public async Task<AquavizDashboardInfo> UpdateInfoAsync(AquavizDashboardInfo dashboardInfo,
            CancellationToken cancellationToken = default)
        {
            logger.LogDebug("Saving dashboard info : " + JsonSerializer.Serialize(dashboardInfo, CachedOptions));
            var result = await dashboardServiceImplementation.UpdateInfoAsync(dashboardInfo, cancellationToken)
                .ConfigureAwait(false);
            logger.LogDebug("Saved dashboard info : " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }

        /// <summary>
        /// This operation takes no cancellation token, matching the inner service's signature.
        /// </summary>
        public async Task<AquavizDashboard> GenerateAsync(GenerateDashboardCommand command)
        {
            logger.LogDebug("Generating dashboard with command: " + JsonSerializer.Serialize(command, CachedOptions));
            var result = await dashboardServiceImplementation.GenerateAsync(command).ConfigureAwait(false);
            logger.LogDebug("Generated dashboard: " + JsonSerializer.Serialize(result, CachedOptions));
            return result;
        }
    }
}
