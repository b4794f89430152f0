/*
 * Maps between the API DTO and the domain notification field by field. ToNotification goes through
 * the Create overload that takes an id, so request dates get the same checks as any other
 * notification. ToDto copies the five properties straight across.
 */
namespace Lordetro.Em2s.Application.Web.API.MessageArea;

internal static class MessageAreaManagementControllerExtensions
{
    internal static UserMessageAreaNotification ToNotification(this UserMessageAreaNotificationDto notification)
    {
        return UserMessageAreaNotification
            .Create(notification.Id, notification.Message, notification.Severity, notification.StartDate, notification.EndDate);
    }

    internal static UserMessageAreaNotificationDto ToDto(this UserMessageAreaNotification notification)
    {
        return new()
        {
            Id = notification.Id,
            Message = notification.Message,
            Severity = notification.Severity,
            StartDate = notification.StartDate,
            EndDate = notification.EndDate
        };
    }
}
