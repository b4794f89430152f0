/*
 * Init-only record holding one notification's id, severity, start and end dates, and optional
 * message text, with value-based equality.
 */
using Lordetro.Em2s.Application.MessageArea;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

public record UserMessageAreaNotificationDto
{
    public Guid Id { get; init; }
    public NotificationSeverity Severity { get; init; }
    public DateTime StartDate { get; init; }
    public DateTime EndDate { get; init; }
    public string? Message { get; init; }
}
