/*
 * Wires message area management into runtime startup. One extension registers the service and its
 * collaborators in the container. The other registers every audit action type the service can log.
 * Both return the context they were given so startup calls can be chained.
 */
using System.Diagnostics.CodeAnalysis;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.MessageArea;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

[ExcludeFromCodeCoverage]
internal static class MessageAreaServiceCollectionExtensions
{
    internal static RuntimeInitializationContext AddMessageAreaManagement(this RuntimeInitializationContext context)
    {
        // The service is transient, but the repository and publisher are singletons. One
        // repository instance is therefore shared by every service instance and request for the
        // container's lifetime.
        context.Services.AddTransient<IMessageAreaManagementService, MessageAreaManagementService>();
        context.Services.AddSingleton<IMessageAreaManagementRepository, InMemoryMessageAreaManagementRepository>();
        context.Services.AddSingleton<IMessageAreaNotificationPublisher, BusMessageAreaNotificationPublisher>();
        return context;
    }

    internal static RuntimeInitializationContext RegisterMessageAreaAuditLogTypes(this RuntimeInitializationContext context)
    {
        context.Features.Audit(options =>
        {
            // Registers nine types, each of the three actions with Information, Warning and
            // Critical. A definition built for any other severity would have no registration here,
            // so adding a severity means adding its three lines.
            options
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaCreated(NotificationSeverity.Information))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaCreated(NotificationSeverity.Warning))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaCreated(NotificationSeverity.Critical))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaUpdated(NotificationSeverity.Information))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaUpdated(NotificationSeverity.Warning))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaUpdated(NotificationSeverity.Critical))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaDeleted(NotificationSeverity.Information))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaDeleted(NotificationSeverity.Warning))
                .RegisterAuditLogType(MessageAreaAuditLogDefinitions.MessageAreaDeleted(NotificationSeverity.Critical));
        });
        return context;
    }
}
