/*
 * Message payload telling whether a dashboard is locked and by whom.
 */
namespace Lordetro.Em2s.Application.Web.API.Dashboard.Hub;
public class DashboardConfigEventTypeMessage
{
    public Guid DashboardId { get; set; }
    public bool IsLock { get; set; }
    public string? LockedBy { get; set; }
}
