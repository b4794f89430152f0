/*
 * Exposes HTTP endpoints for creating, listing, updating and deleting message area notifications,
 * open only to the message area manager platform role. Each request DTO is turned into a domain
 * notification through the extension methods, and each result is mapped back to a DTO. Storage,
 * publishing and auditing are left to the management service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Authorization;
using FendaVia.Em2s;
using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

[Route("api/em2s.platform/message-area-management")]
[ApiController]
[ApiExplorerSettings(GroupName = ApiGroupNames.MessageAreaV1)]
[Grant(platformRoles: PlatformRoles.MessageAreaManager)]
public class MessageAreaManagementController : ControllerBase
{
    private readonly IMessageAreaManagementService service;
    private readonly ITimeService timeService;

    public MessageAreaManagementController(IMessageAreaManagementService service, ITimeService timeService)
    {
        this.service = service;
        this.timeService = timeService;
    }

    [HttpPost]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<UserMessageAreaNotificationDto>> CreateAsync([FromBody] UserMessageAreaNotificationDto notification)
    {
        return (await this.service.CreateAsync(notification.ToNotification())).ToDto();
    }

    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<IEnumerable<UserMessageAreaNotificationDto>>> GetAsync()
    {
        // The query carries only the current UTC time; the repository decides which notifications
        // match it.
        var time = timeService.GetCurrentUtcTime();
        var query = new UserMessageAreaNotificationQuery { Time = time };
        var notifications = await this.service.GetAsync(query);
        return notifications.Select(n => n.ToDto()).ToList();
    }

    [HttpPut]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<UserMessageAreaNotificationDto>> UpdateAsync([FromBody] UserMessageAreaNotificationDto notification)
    {
        var updatedNotification = await this.service.UpdateAsync(notification.ToNotification());

        // Null from the service means the repository had nothing to update, and in that case the
        // service neither publishes nor audits.
        if (updatedNotification is null)
        {
            return NotFound();
        }

        // The response echoes the request DTO as received rather than mapping the service's
        // returned notification.
        return notification;
    }

    [HttpDelete("{id:Guid}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> DeleteAsync(Guid id)
    {
        // False covers both an id the service could not find and a repository delete that reported
        // failure, and both become 404.
        var result = await this.service.DeleteAsync(id);

        if (result)
        {
            return NoContent();
        }

        return NotFound();
    }
}
