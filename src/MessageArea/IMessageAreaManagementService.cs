/*
 * Service contract for managing user message area notifications, with the same operations as the
 * repository but no cancellation tokens.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

public interface IMessageAreaManagementService
{
    Task<UserMessageAreaNotification> CreateAsync(UserMessageAreaNotification notification);
    Task<bool> DeleteAsync(Guid id);
    /// <summary>
    /// Returns null when no notification has the given id.
    /// </summary>
    Task<UserMessageAreaNotification?> GetAsync(Guid id);
    /// <summary>
    /// Returns a nullable notification, so callers must handle a null result.
    /// </summary>
    Task<UserMessageAreaNotification?> UpdateAsync(UserMessageAreaNotification notification);
    Task<IReadOnlyCollection<UserMessageAreaNotification>> GetAsync(UserMessageAreaNotificationQuery query);
}
