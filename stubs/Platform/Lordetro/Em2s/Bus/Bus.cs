// Stand-in for the missing platform: the contracts of the in-process event bus.
namespace Lordetro.Em2s.Bus;

public interface IInternalEventReceptionContext<out TEvent>
{
    TEvent Event { get; }
}

public interface IInternalEventHandler<TEvent>
{
    Task HandleAsync(IInternalEventReceptionContext<TEvent> context, CancellationToken cancellationToken = default);
}

public interface IInternalEventBus
{
    Task PublishAndWaitAsync<TEvent>(TEvent @event, CancellationToken cancellationToken = default);
}
