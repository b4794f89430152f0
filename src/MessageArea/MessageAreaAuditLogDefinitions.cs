/*
 * Builds the audit log category and the per-severity action definitions for creating, updating and
 * deleting message area notifications. Each action's key and resource name end with the severity's
 * name, so every action and severity pair is a separate audit type that must be registered at
 * startup.
 */
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.MessageArea;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

internal static class MessageAreaAuditLogDefinitions
{
    public static readonly AuditLogCategory MessageAreaLog = AuditLogCategory.Create(nameof(MessageAreaLog), LocalizableString.FromResource(() => ResourcesUI.MessageAreaLogAudit));

    public static AuditLogActionDefinition MessageAreaCreated(NotificationSeverity severity)
    {
        // For Warning, the key is "MessageAreaCreatedWarning" and the resource name is
        // "MessageAreaCreatedAuditWarning". The update and delete definitions below follow the
        // same pattern.
        return AuditLogActionDefinition.Create(MessageAreaLog, $"MessageAreaCreated{severity}", LocalizableString.FromResource(typeof(ResourcesUI), $"MessageAreaCreatedAudit{severity}"));
    }

    public static AuditLogActionDefinition MessageAreaUpdated(NotificationSeverity severity)
    {
        return AuditLogActionDefinition.Create(MessageAreaLog, $"MessageAreaUpdated{severity}", LocalizableString.FromResource(typeof(ResourcesUI), $"MessageAreaUpdatedAudit{severity}"));
    }

    public static AuditLogActionDefinition MessageAreaDeleted(NotificationSeverity severity)
    {
        return AuditLogActionDefinition.Create(MessageAreaLog, $"MessageAreaDeleted{severity}", LocalizableString.FromResource(typeof(ResourcesUI), $"MessageAreaDeletedAudit{severity}"));
    }
}
