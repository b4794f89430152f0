// Stand-in for the missing platform: the message area's notification base and severities.
namespace Lordetro.Em2s.Application.MessageArea;

public enum NotificationSeverity
{
    Information,
    Warning,
    Critical
}

public abstract class MessageAreaNotificationBase
{
    public Guid Id { get; init; }

    public NotificationSeverity Severity { get; init; }

    public DateTime EndDate { get; init; }
}
