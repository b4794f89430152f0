/*
 * Coordinates the repository, the notification publisher and the audit log for every change to a
 * message area notification. A successful create, update or delete is persisted first, then
 * published, then audited for the current user under the action matching its severity. Creation
 * skips publishing for a notification that has already ended. Deletion publishes a copy whose end
 * is the current time rather than a removal. Reads go straight to the repository, and every
 * repository and publisher call passes CancellationToken.None.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Audit;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.MessageArea;

internal class MessageAreaManagementService : IMessageAreaManagementService
{
    private readonly IMessageAreaNotificationPublisher notificationPublisher;
    private readonly IMessageAreaManagementRepository repository;
    private readonly IAuditLogService auditLogService;
    private readonly ITimeService timeService;

    public MessageAreaManagementService(
        IMessageAreaNotificationPublisher notificationPublisher,
        IMessageAreaManagementRepository repository,
        IAuditLogService auditLogService,
        ITimeService timeService)
    {
        this.notificationPublisher = notificationPublisher;
        this.repository = repository;
        this.timeService = timeService;
        this.auditLogService = auditLogService;
    }

    public async Task<UserMessageAreaNotification> CreateAsync(UserMessageAreaNotification notification)
    {
        var newNotification = await this.repository.CreateAsync(notification, CancellationToken.None);

        // If EndDate was yesterday, nothing is published but the creation is still audited. An
        // EndDate equal to now still publishes because the comparison is <=.
        if (timeService.GetCurrentUtcTime() <= newNotification.EndDate)
        {
            await this.notificationPublisher.NotifyAsync(newNotification, CancellationToken.None);
        }

        await auditLogService.LogForCurrentUserAsync(MessageAreaAuditLogDefinitions.MessageAreaCreated(newNotification.Severity), newNotification.Message);

        return newNotification;
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        // The notification is read before deleting because its message and severity are needed
        // afterwards for the ended copy and the audit entry. An unknown id returns false without
        // calling the repository's delete.
        var notification = await GetAsync(id);

        if (notification is null)
        {
            return false;
        }

        var isDeleted = await this.repository.DeleteAsync(id, CancellationToken.None);

        if (isDeleted)
        {
            // The copy starts at DateTime.MinValue, given Utc kind by ToUniversalTime, and ends at
            // the current UTC time.
            var endedNotification = UserMessageAreaNotification.Create(notification.Id, notification.Message, notification.Severity, DateTime.MinValue.ToUniversalTime(), timeService.GetCurrentUtcTime());
            await this.notificationPublisher.NotifyAsync(endedNotification, CancellationToken.None);
            await auditLogService.LogForCurrentUserAsync(MessageAreaAuditLogDefinitions.MessageAreaDeleted(endedNotification.Severity), endedNotification.Message);
        }

        return isDeleted;
    }

    public Task<UserMessageAreaNotification> GetAsync(Guid id)
    {
        return this.repository.GetAsync(id, CancellationToken.None);
    }
    
    public async Task<UserMessageAreaNotification> UpdateAsync(UserMessageAreaNotification notification)
    {
        // Unlike create, an update is published whatever its end date; a null result returns early
        // with no publish or audit.
        var updatedNotification = await this.repository.UpdateAsync(notification, CancellationToken.None);
        if (updatedNotification is null)
        {
            return null;
        }

        await this.notificationPublisher.NotifyAsync(updatedNotification, CancellationToken.None);
        await auditLogService.LogForCurrentUserAsync(MessageAreaAuditLogDefinitions.MessageAreaUpdated(updatedNotification.Severity), updatedNotification.Message);

        return updatedNotification;
    }
    public Task<IReadOnlyCollection<UserMessageAreaNotification>> GetAsync(UserMessageAreaNotificationQuery query)
    {
        return this.repository.GetAsync(query, CancellationToken.None);
    }
}
