// Stand-in for the missing platform: the in-process event bus, which hands each event to the handlers registered for it.
using Lordetro.Em2s.Application.MessageBus;
using Lordetro.Em2s.Bus;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class InternalEventBus : IInternalEventBus
{
    private readonly IServiceScopeFactory scopeFactory;
    private readonly IEnumerable<InternalEventHandlerRegistration> registrations;

    public InternalEventBus(IServiceScopeFactory scopeFactory, IEnumerable<InternalEventHandlerRegistration> registrations)
    {
        this.scopeFactory = scopeFactory;
        this.registrations = registrations;
    }

    /// <summary>Each handler registered for the event's type (or a type the event implements) gets it, one after the other.</summary>
    public async Task PublishAndWaitAsync<TEvent>(TEvent @event, CancellationToken cancellationToken = default)
    {
        using var scope = scopeFactory.CreateScope();
        foreach (var registration in registrations.Where(r => r.EventType.IsInstanceOfType(@event)))
        {
            var handler = scope.ServiceProvider.GetRequiredService(registration.HandlerType);
            var contextType = typeof(ReceptionContext<>).MakeGenericType(registration.EventType);
            var context = Activator.CreateInstance(contextType, @event);
            var handle = typeof(IInternalEventHandler<>).MakeGenericType(registration.EventType).GetMethod(nameof(IInternalEventHandler<object>.HandleAsync))!;
            await (Task)handle.Invoke(handler, [context, cancellationToken])!;
        }
    }

    private sealed class ReceptionContext<TEvent> : IInternalEventReceptionContext<TEvent>
    {
        public ReceptionContext(TEvent @event) => Event = @event;

        public TEvent Event { get; }
    }
}
