using System.Collections.Concurrent;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

/// <summary>
/// Keeps the message area notifications in memory, keyed by id.
/// </summary>
internal class InMemoryMessageAreaManagementRepository : IMessageAreaManagementRepository
{
    private readonly ConcurrentDictionary<Guid, UserMessageAreaNotification> notifications = new();

    public Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default) => Task.FromResult(notifications.TryRemove(id, out _));

    public Task<UserMessageAreaNotification?> GetAsync(Guid id, CancellationToken cancellationToken = default) =>
        Task.FromResult(notifications.TryGetValue(id, out var notification) ? notification : null);

    /// <summary>
    /// The notifications current at the query's time, or all of them when it has none.
    /// </summary>
    public Task<IReadOnlyCollection<UserMessageAreaNotification>> GetAsync(UserMessageAreaNotificationQuery query, CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyCollection<UserMessageAreaNotification>>(notifications.Values
            .Where(n => query.Time == null || (n.StartDate <= query.Time && query.Time <= n.EndDate))
            .OrderBy(n => n.StartDate)
            .ToList());

    /// <summary>
    /// Stores the notification; one without an id gets a new one.
    /// </summary>
    public Task<UserMessageAreaNotification> CreateAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default)
    {
        var stored = notification.Id == Guid.Empty
            ? UserMessageAreaNotification.Create(Guid.NewGuid(), notification.Message, notification.Severity, notification.StartDate, notification.EndDate)
            : notification;
        notifications[stored.Id] = stored;
        return Task.FromResult(stored);
    }

    /// <summary>
    /// Replaces the stored notification only while it is still there, so a concurrent delete wins.
    /// </summary>
    public Task<UserMessageAreaNotification?> UpdateAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default) =>
        Task.FromResult(notifications.TryGetValue(notification.Id, out var stored) && notifications.TryUpdate(notification.Id, notification, stored) ? notification : null);
}
