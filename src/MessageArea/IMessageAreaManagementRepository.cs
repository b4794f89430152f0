/*
 * Persistence contract for user message area notifications, with create, read, update and delete
 * operations, each accepting an optional cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

public interface IMessageAreaManagementRepository
{
    Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default);
    /// <summary>
    /// Lookup by id returns null when no notification matches.
    /// </summary>
    Task<UserMessageAreaNotification?> GetAsync(Guid id, CancellationToken cancellationToken = default);
    /// <summary>
    /// Query lookup returns a read-only collection instead of null.
    /// </summary>
    Task<IReadOnlyCollection<UserMessageAreaNotification>> GetAsync(UserMessageAreaNotificationQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// Creation always yields a non-null notification.
    /// </summary>
    Task<UserMessageAreaNotification> CreateAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default);
    /// <summary>
    /// Update returns a nullable notification, so callers must handle a null result.
    /// </summary>
    Task<UserMessageAreaNotification?> UpdateAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default);
}
