/*
 * HTTP endpoints under api/em2s.platform/DataAdministration that start deletion, acquisition,
 * computation and combined acquire-and-compute tasks and list time series for an entity. Each
 * action first checks licensing and returns 403 through Forbid when license checking is enabled
 * and the license is invalid. Otherwise it delegates to the administration service. The four task
 * actions return 401 when the service result is not authorized, else the task instance states.
 */
using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s.Runtime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    [ApiController]
    [Route("api/em2s.platform/[controller]")]
    [ApiExplorerSettings(GroupName = ApiGroupNames.WorkspaceV1)]
    public class DataAdministrationController : ControllerBase
    {
        private readonly ITimeSeriesDataAdministrationService timeSeriesDataAdministrationService;
        private readonly ILicenseInfoProvider licenseInfoProvider;

        public DataAdministrationController(
            ITimeSeriesDataAdministrationService timeSeriesDataAdministrationService,
            ILicenseInfoProvider licenseInfoProvider)
        {
            this.timeSeriesDataAdministrationService = timeSeriesDataAdministrationService;
            this.licenseInfoProvider = licenseInfoProvider;
        }

        /// <summary>
        /// With ApiController, the complex ActionQuery parameter is bound from the request body.
        /// </summary>
        [HttpPost("perform-delete")]
        public async Task<ActionResult<IEnumerable<TaskInstanceStateDto>>> DeleteTimeSeriesDataAsync(ActionQuery query)
        {
            if (this.IsLicenseEnabledAndNotValid())
            {
                return this.Forbid();
            }

            // Authorization is decided inside the service and reported back through IsAuthorized.
            // The license check above runs first, so unlicensed calls never reach the service.
            TimeSeriesDataAdministrationResult result = await this.timeSeriesDataAdministrationService.DeleteTimeSeriesDataAsync(query);

            if (!result.IsAuthorized)
            {
                return this.Unauthorized();
            }

            return this.OkTyped(result.TaskInstanceStates);
        }

        [HttpPost("perform-acquire")]
        public async Task<ActionResult<IEnumerable<TaskInstanceStateDto>>> AcquireAsync(ActionQuery query)
        {
            if (this.IsLicenseEnabledAndNotValid())
            {
                return this.Forbid();
            }

            TimeSeriesDataAdministrationResult result = await this.timeSeriesDataAdministrationService.AcquireAsync(query);

            if (!result.IsAuthorized)
            {
                return this.Unauthorized();
            }

            return this.OkTyped(result.TaskInstanceStates);
        }

        [HttpPost("perform-compute")]
        public async Task<ActionResult<IEnumerable<TaskInstanceStateDto>>> ComputeAsync(ActionQuery query)
        {
            if (this.IsLicenseEnabledAndNotValid())
            {
                return this.Forbid();
            }

            TimeSeriesDataAdministrationResult result = await this.timeSeriesDataAdministrationService.ComputeAsync(query);

            if (!result.IsAuthorized)
            {
                return this.Unauthorized();
            }

            return this.OkTyped(result.TaskInstanceStates);
        }

        [HttpPost("perform-acquireandcompute")]
        public async Task<ActionResult<IEnumerable<TaskInstanceStateDto>>> AcquireAndComputeAsync(ActionQuery query)
        {
            if (this.IsLicenseEnabledAndNotValid())
            {
                return this.Forbid();
            }

            TimeSeriesDataAdministrationResult result = await this.timeSeriesDataAdministrationService.AcquireAndComputeAsync(query);

            if (!result.IsAuthorized)
            {
                return this.Unauthorized();
            }

            return this.OkTyped(result.TaskInstanceStates);
        }

        /// <summary>
        /// Unlike the task actions, this one has no service result wrapper. The returned array is
        /// converted implicitly to ActionResult and sent as 200.
        /// </summary>
        [HttpGet("timeSeries")]
        public async Task<ActionResult<DataAdminTimeSeriesInfo[]>> GetTimeSeriesAsync(
            [FromQuery] Guid entityId)
        {
            if (this.IsLicenseEnabledAndNotValid())
            {
                return this.Forbid();
            }

            return await this.timeSeriesDataAdministrationService.GetTimeSeriesAsync(entityId);
        }

        /// <summary>
        /// Negates IsLicenseValidOrLicenseCheckDisabled: true only when checking is enabled and the
        /// license is invalid.
        /// </summary>
        private bool IsLicenseEnabledAndNotValid()
        {
            return !this.licenseInfoProvider.IsLicenseValidOrLicenseCheckDisabled();
        }
    }
}
