/*
 * Immutable notification that holds a lock flag and an arbitrary message object.
 */
namespace Lordetro.Em2s.Application.Web.API.Dashboard.Hub;

public class DashboardNotificationMessage(bool isLock, object message)
{
    public bool IsLock { get; } = isLock;
    public object Message { get; } = message;
}
