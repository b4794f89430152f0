/*
 * Wraps a time-series data administration service so that delete, compute, acquire and
 * acquire-and-compute requests are forwarded unchanged. Once the inner call returns with at least
 * one task instance state, the request is recorded in the audit log for the current user. All four
 * record the same reacquisition-and-recomputation action, with the number of distinct entities,
 * the start and end times and the joined entity ids. Time-series lookups are passed through
 * without logging.
 */
using System.Threading.Tasks;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Audit;
using static Lordetro.Em2s.Application.Web.API.Dat.DataAdministrationAuditLogDefinitions;
namespace Lordetro.Em2s.Application.Web.API.Dat;

internal class TimeSeriesDataAdministrationServiceAuditLogDecorator : ITimeSeriesDataAdministrationService {
    private readonly ITimeSeriesDataAdministrationService timeSeriesDataAdministrationServiceImplementation;
    private readonly IAuditLogService auditLogService;

    public TimeSeriesDataAdministrationServiceAuditLogDecorator(ITimeSeriesDataAdministrationService timeSeriesDataAdministrationServiceImplementation, IAuditLogService auditLogService) {
        this.auditLogService = auditLogService;
        this.timeSeriesDataAdministrationServiceImplementation = timeSeriesDataAdministrationServiceImplementation;
    }

    public async Task<TimeSeriesDataAdministrationResult> DeleteTimeSeriesDataAsync(ActionQuery query) {
        TimeSeriesDataAdministrationResult deletedData =
            await timeSeriesDataAdministrationServiceImplementation.DeleteTimeSeriesDataAsync(query);

        // An audit entry is written only when the result holds task instance states; if the inner
        // call throws, nothing is logged. Ids are deduplicated by their string form: entities A,
        // B, A give a count of 2 and the text "A, B".
        if (deletedData.TaskInstanceStates.Any()) {
            IEnumerable<string> entitiesIds = query.Entities.Select(x => x.ToString()).Distinct();
            await auditLogService.LogForCurrentUserAsync(DataAdministrationAuditLogDefinitions.DataReacquisitionAndRecomputationAction, entitiesIds.Count(), query.StartTime, query.EndTime, string.Join(", ", entitiesIds));
        }

        return deletedData;
    }

    /// <summary>
    /// A read-only lookup, forwarded with no audit entry.
    /// </summary>
    public Task<DataAdminTimeSeriesInfo[]> GetTimeSeriesAsync(Guid entityId) {
        return timeSeriesDataAdministrationServiceImplementation.GetTimeSeriesAsync(entityId);
    }

    public async Task<TimeSeriesDataAdministrationResult> ComputeAsync(ActionQuery query) {
        TimeSeriesDataAdministrationResult computedData =
            await timeSeriesDataAdministrationServiceImplementation.ComputeAsync(query);

        // Follows the same logging rule as DeleteTimeSeriesDataAsync.
        if (computedData.TaskInstanceStates.Any()) {
            IEnumerable<string> entitiesIds = query.Entities.Select(x => x.ToString()).Distinct();
            await auditLogService.LogForCurrentUserAsync(DataAdministrationAuditLogDefinitions.DataReacquisitionAndRecomputationAction, entitiesIds.Count(), query.StartTime, query.EndTime, string.Join(", ", entitiesIds));
        }

        return computedData;
    }

    public async Task<TimeSeriesDataAdministrationResult> AcquireAsync(ActionQuery query) {
        TimeSeriesDataAdministrationResult acquiredData =
            await timeSeriesDataAdministrationServiceImplementation.AcquireAsync(query);

        if (acquiredData.TaskInstanceStates.Any()) {
            IEnumerable<string> entitiesIds = query.Entities.Select(x => x.ToString()).Distinct();
            await auditLogService.LogForCurrentUserAsync(DataAdministrationAuditLogDefinitions.DataReacquisitionAndRecomputationAction, entitiesIds.Count(), query.StartTime, query.EndTime, string.Join(", ", entitiesIds));
        }

        return acquiredData;
    }

    public async Task<TimeSeriesDataAdministrationResult> AcquireAndComputeAsync(ActionQuery query) {
        TimeSeriesDataAdministrationResult computedData =
            await timeSeriesDataAdministrationServiceImplementation.AcquireAndComputeAsync(query);

        // The audit action is the same as for the other three operations, so the log entries do
        // not tell the operations apart.
        if (computedData.TaskInstanceStates.Any()) {
            IEnumerable<string> entitiesIds = query.Entities.Select(x => x.ToString()).Distinct();
            await auditLogService.LogForCurrentUserAsync(DataAdministrationAuditLogDefinitions.DataReacquisitionAndRecomputationAction, entitiesIds.Count(), query.StartTime, query.EndTime, string.Join(", ", entitiesIds));
        }

        return computedData;
    }
}
