/*
 * Exposes HTTP endpoints that read, generate, query, update, lock, duplicate and delete
 * dashboards, and leaves storage to the dashboard service. Endpoints that act on a stored
 * dashboard load it by id first. Most of them answer 404 when none is found. They answer 403 when
 * the caller cannot access its hierarchy node. Those that change or copy it also answer 403 when
 * it is read-only. Updates also pass the submitted payload through the read-only evaluator, so
 * both the stored and the submitted version must be editable. Lock changes are pushed to connected
 * SignalR clients through the hub context after the service stores them.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Dashboard.Widgets;
using Lordetro.Em2s.Application.Web.API.Dashboard.Hub;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

[Route("api/em2s.platform/[controller]")]
[ApiController]
[ApiExplorerSettings(GroupName = ApiGroupNames.DashboardV1)]
public class DashboardController : ControllerBase {
    /// <summary>
    /// Typed with IDashboardClient, so broadcasts call UpdateConfigStatus directly on the client
    /// proxies.
    /// </summary>
    private readonly IHubContext<DashboardHub, IDashboardClient> hubContext;
    private readonly IAuthorizationChecker authorizationChecker;
    /// <summary>
    /// Applied to incoming payloads in the update endpoints, on top of the stored dashboard's own
    /// IsReadOnly flag.
    /// </summary>
    private readonly IDashboardReadOnlyEvaluator dashboardReadOnlyEvaluator;
    private readonly ILogger<DashboardController> logger;
    private readonly IDashboardService service;

    public DashboardController(IDashboardService service, IHubContext<DashboardHub, IDashboardClient> hubContext, IAuthorizationChecker authorizationChecker, IDashboardReadOnlyEvaluator dashboardReadOnlyEvaluator, ILogger<DashboardController> logger) {
        this.service = service;
        this.hubContext = hubContext;
        this.authorizationChecker = authorizationChecker;
        this.dashboardReadOnlyEvaluator = dashboardReadOnlyEvaluator;
        this.logger = logger;
    }

    [HttpDelete("{id:Guid}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<bool>> DeleteAsync(Guid id, CancellationToken cancellationToken = default) {
        AquavizDashboard? dashboard = await service.GetAsync(id, cancellationToken);
        if (dashboard == null) {
            return NotFound();
        }

        // The read-only flag and the access rights come from the stored dashboard, so a read-only
        // dashboard cannot be deleted even by a user who can access its node.
        if (dashboard.IsReadOnly || !await authorizationChecker.CanAccessDashboardAsync(dashboard.HierarchyNodeId)) {
            return Forbid();
        }

        // The service's boolean result becomes the response body.
        return await service.DeleteAsync(id, cancellationToken);
    }

    [HttpPost("generate")]
    public async Task<ActionResult<AquavizDashboard>> GenerateAsync([FromBody] GenerateDashboardCommand command) {
        // Access is judged only on the hierarchy node named in the command.
        if (!await authorizationChecker.CanAccessDashboardAsync(command.HierarchyNodeId)) {
            return Forbid();
        }

        return await service.GenerateAsync(command);
    }

    [HttpGet("{id:Guid}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<AquavizDashboard>> GetByIdAsync(Guid id, CancellationToken cancellationToken = default) {
        AquavizDashboard? dashboard = await service.GetAsync(id, cancellationToken);
        if (dashboard == null) {
            return NotFound();
        }

        // Reading checks node access only, so read-only dashboards can still be fetched.
        if (!await authorizationChecker.CanAccessDashboardAsync(dashboard.HierarchyNodeId)) {
            return Forbid();
        }

        return dashboard;
    }

    [HttpPost("query")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<IEnumerable<AquavizDashboard>>> GetByQueryAsync([FromBody] DashboardQuery query, CancellationToken cancellationToken = default) {
        // Creating from a query needs at least one custom attribute. For example,
        // CreateIfNotExists true with an empty or null dictionary adds an error under
        // CustomAttributes, and the request ends as a validation problem before reaching the
        // service.
        if (query.CreateIfNotExists) {
            if (query.CustomAttributes == null || query.CustomAttributes.Count == 0) {
                ModelState.AddModelError("CustomAttributes",
                    "A dashboard can't be created when providing a query with empty custom attributes");
            }
        }

        // The check is needed here because the error above is added inside the action, after
        // automatic model validation has already run.
        if (!ModelState.IsValid) {
            return ValidationProblem();
        }

        var dashboards = await service.GetAsync(query, cancellationToken);
        return this.OkTyped<IEnumerable<AquavizDashboard>>(dashboards);
    }

    [HttpGet("hierarchy/{hierarchyNodeId:Guid}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<IEnumerable<AquavizDashboardInfo>>> GetDashboardsInfoAsync(Guid hierarchyNodeId, CancellationToken cancellationToken = default) {
        // Returns whatever summary entries the service finds for the node, wrapped in a 200
        // result.
        var dashboards = await service.GetDashboardsInfoAsync(hierarchyNodeId, cancellationToken);
        return this.OkTyped<IEnumerable<AquavizDashboardInfo>>(dashboards);
    }

    [HttpPut("{id:Guid}/lock")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<AquavizDashboard>> LockDashboardAsync(Guid id, [FromBody] bool isLock, CancellationToken cancellationToken = default) {
        AquavizDashboard? dashboard = await service.GetAsync(id, cancellationToken);
        if (dashboard == null) {
            return NotFound();
        }

        if (dashboard.IsReadOnly || !await authorizationChecker.CanAccessDashboardAsync(dashboard.HierarchyNodeId)) {
            return Forbid();
        }
        
        // The dashboard returned by the lock call replaces the loaded one, so the broadcast and
        // the response carry the state after locking.
        dashboard = await service.LockDashboardAsync(id, isLock, cancellationToken);

        logger.LogDebug($"Broadcasting Dashboard Config Event Message. Dashboard with id {id} and with IsLocked property set to {isLock}");
        // The broadcast follows the service call, so clients are not notified if that call throws.
        await BroadcastSignalRMessageAsync(dashboard, isLock);

        return dashboard;
    }

    [HttpPut("{id:Guid}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<AquavizDashboard>> UpdateAsync(Guid id, [FromBody] AquavizDashboard dashboard, CancellationToken cancellationToken = default) {
        // A body whose DashboardId differs from the route id is rejected before any lookup.
        if (id != dashboard.DashboardId) {
            ModelState.AddModelError("DashboardId", "Invalid DashboardId");
            return ValidationProblem();
        }

        var currentDashboard = await service.GetAsync(id, cancellationToken);

        // When no stored dashboard has this id, the stored-side checks are skipped and the payload
        // goes straight to the evaluator and SaveAsync.
        if (currentDashboard != null && (currentDashboard.IsReadOnly || !await authorizationChecker.CanAccessDashboardAsync(currentDashboard.HierarchyNodeId))) {
            return Forbid();
        }

        // The submitted payload is judged on its own, so a payload any handler considers read-only
        // is refused even if the stored version was editable.
        if (await dashboardReadOnlyEvaluator.IsReadOnlyAsync(dashboard, cancellationToken)) {
            return Forbid();
        }

        return await service.SaveAsync(dashboard, cancellationToken);
    }

    [HttpPut("info")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<AquavizDashboardInfo>> UpdateInfoAsync([Required] AquavizDashboardInfo dashboardInfo, CancellationToken cancellationToken = default) {
        // The stored dashboard is found through the DashboardId inside the body. Unlike
        // UpdateAsync, a missing one gives 404 here.
        var dashboard = await service.GetAsync(dashboardInfo.DashboardId, cancellationToken);

        if (dashboard == null) {
            return NotFound();
        }

        if (dashboard.IsReadOnly || !await authorizationChecker.CanAccessDashboardAsync(dashboard.HierarchyNodeId)) {
            return Forbid();
        }

        if (await dashboardReadOnlyEvaluator.IsReadOnlyAsync(dashboardInfo, cancellationToken)) {
            return Forbid();
        }

        return await service.UpdateInfoAsync(dashboardInfo, cancellationToken);
    }
    
    [HttpPost("duplicate")]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    public async Task<ActionResult> DuplicateAsync([FromBody] Guid dashboardId, CancellationToken cancellationToken = default) {
        var dashboard = await service.GetAsync(dashboardId, cancellationToken);
        if (dashboard == null) {
            return NotFound();
        }

        if (dashboard.IsReadOnly || !await authorizationChecker.CanAccessDashboardAsync(dashboard.HierarchyNodeId)) {
            return Forbid();
        }

        // The loaded instance itself gets a fresh id and a name built from the ResourcesUI format
        // with the old name as its argument, so SaveAsync receives it under a new id.
        dashboard.DashboardId = Guid.NewGuid();
        dashboard.Name = string.Format(ResourcesUI.DashboardNameDuplicateOf, dashboard.Name);
        await service.SaveAsync(dashboard, cancellationToken);
        // The saved copy is not returned; callers only get 204.
        return NoContent();
    }
 
    /// <summary>
    /// When locking, sends a message with the dashboard id and the "locked-by" value read from the
    /// dashboard's Attributes. When unlocking, sends one that carries only the id. Either message
    /// goes to all connected clients, not only those viewing this dashboard.
    /// </summary>
    private async Task BroadcastSignalRMessageAsync(AquavizDashboard dashboard, bool isLock) {
        if (isLock) {
            DashboardConfigEventTypeMessage message = new DashboardConfigEventTypeMessage() {
                DashboardId = dashboard.DashboardId,
                IsLock = true,
                LockedBy = dashboard.Attributes["locked-by"]
            };
            DashboardNotificationMessage notificationMessage = new DashboardNotificationMessage(true, message);
            await hubContext.Clients.All.UpdateConfigStatus(notificationMessage);
        } else {
            DashboardNotificationMessage notificationMessage = new DashboardNotificationMessage(false, dashboard.DashboardId);
            await hubContext.Clients.All.UpdateConfigStatus(notificationMessage);
        }
    }
}
