/*
 * SignalR hub whose SendUpdateConfigMessage broadcasts a dashboard notification to every connected
 * client through UpdateConfigStatus.
 */
using Microsoft.AspNetCore.SignalR;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Hub;

public class DashboardHub : Microsoft.AspNetCore.SignalR.Hub<IDashboardClient>
{
    public Task SendUpdateConfigMessage(DashboardNotificationMessage dashboard)
    {
        return this.Clients.All.UpdateConfigStatus(dashboard);
    }
}
