using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

/// <summary>
/// Publish message area notifications.
/// </summary>
public interface IMessageAreaNotificationPublisher
{
    /// <summary>
    /// Publish notification using Messaging.
    /// </summary>
    /// <param name="notification">The notification.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task NotifyAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default);
}
