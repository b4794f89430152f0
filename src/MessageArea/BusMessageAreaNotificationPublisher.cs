/*
 * Forwards each message area notification to the internal event bus, passing the cancellation
 * token through and returning the bus's own task.
 */
using Lordetro.Em2s.Bus;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

/// <summary>
/// Hands each notification to the platform's internal bus.
/// </summary>
internal class BusMessageAreaNotificationPublisher : IMessageAreaNotificationPublisher
{
    private readonly IInternalEventBus bus;

    public BusMessageAreaNotificationPublisher(IInternalEventBus bus) => this.bus = bus;

    public Task NotifyAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default) => bus.PublishAndWaitAsync(notification, cancellationToken);
}
