using System;
using Lordetro.Em2s.Application.MessageArea;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

/// <summary>
/// Banner message with a start and end; the end date and severity come from the base type.
/// </summary>
public class UserMessageAreaNotification : MessageAreaNotificationBase
{
    /// <summary>
    /// Private so instances are only made through the checked factories.
    /// </summary>
    private UserMessageAreaNotification()
    {
    }

    public DateTime StartDate { get; init; }

    public string Message { get; init; }

    /// <summary>
    /// Creates a new user notification
    /// </summary>
    /// <param name="message">The user notification</param>
    /// <param name="severity">Severity</param>
    /// <param name="startDate">Start date</param>
    /// <param name="endDate">End date</param>
    /// <returns>New instance of <see cref="UserMessageAreaNotification"/></returns>
    public static UserMessageAreaNotification Create(string message, NotificationSeverity severity, DateTime startDate, DateTime endDate)
    {
        // Both dates must be UTC before the order check, so the comparison is not thrown off by
        // mixed kinds.
        startDate.IsUtcDateTime(nameof(startDate));
        endDate.IsUtcDateTime(nameof(endDate));

        // Equal dates are allowed, giving a notification that ends the moment it starts.
        endDate.IsGreaterOrEqualThan(startDate);
        return new() { Message = message, Severity = severity, StartDate = startDate, EndDate = endDate };
    }

    /// <summary>
    /// Creates a user notification with a specific id
    /// </summary>
    /// <param name="id">The Id</param>
    /// <param name="severity">Severity</param>
    /// <param name="message">The user notification</param>
    /// <param name="startDate">Start date</param>
    /// <param name="endDate">End date</param>
    /// <returns>New instance of <see cref="UserMessageAreaNotification"/> with the specified Id</returns>
    public static UserMessageAreaNotification Create(Guid id, string message, NotificationSeverity severity, DateTime startDate, DateTime endDate)
    {
        // Same checks as the id-less factory; both must change together.
        startDate.IsUtcDateTime(nameof(startDate));
        endDate.IsUtcDateTime(nameof(endDate));

        endDate.IsGreaterOrEqualThan(startDate);
        return new() { Id = id, Message = message, Severity = severity, StartDate = startDate, EndDate = endDate };
    }
}
