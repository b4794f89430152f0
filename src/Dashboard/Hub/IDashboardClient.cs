/*
 * Client contract for pushing a dashboard configuration status notification message.
 */
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Hub;

public interface IDashboardClient
{
    Task UpdateConfigStatus(DashboardNotificationMessage dashboard);
}
