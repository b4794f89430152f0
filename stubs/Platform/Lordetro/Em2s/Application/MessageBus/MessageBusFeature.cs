// Stand-in for the missing platform: registration of the handlers of the in-process event bus.
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Bus;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.MessageBus;

/// <summary>Ties a handler type to the event type it receives.</summary>
public sealed record InternalEventHandlerRegistration(Type HandlerType, Type EventType);

public class MessageBusOptions
{
    private readonly IServiceCollection services;

    public MessageBusOptions(IServiceCollection services) => this.services = services;

    public MessageBusOptions RegisterInternalEventHandler<THandler, TEvent>() where THandler : class, IInternalEventHandler<TEvent>
    {
        services.AddSingleton(new InternalEventHandlerRegistration(typeof(THandler), typeof(TEvent)));
        services.AddTransient<THandler>();
        return this;
    }
}

public static class MessageBusFeatureExtensions
{
    public static Features MessageBus(this Features features, Action<MessageBusOptions> configure)
    {
        configure(new MessageBusOptions(features.Services));
        return features;
    }
}
