/*
 * Checks the message-area management API: create, list, update and delete of user notifications,
 * the bus events they publish, their audit entries and the role check. The main test builds its
 * own factory from the host, with a Recorder handler added to the internal bus, and copies the
 * admin's authorization header onto that factory's client. The published queue is registered as a
 * singleton so that each Recorder instance writes to the same queue that the test reads.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.MessageArea;
using Lordetro.Em2s.Application.MessageBus;
using Lordetro.Em2s.Application.Web.API.MessageArea;
using Lordetro.Em2s.Bus;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class MessageAreaTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/message-area-management";
    private readonly TestHost host;

    public MessageAreaTests(TestHost host) => this.host = host;

    /// <summary>Keeps what the bus hands to it.</summary>
    private sealed class Recorder(ConcurrentQueue<UserMessageAreaNotification> published) : IInternalEventHandler<UserMessageAreaNotification>
    {
        /// <summary>
        /// Enqueues the event and completes synchronously. ConcurrentQueue allows events from
        /// several bus threads.
        /// </summary>
        public Task HandleAsync(IInternalEventReceptionContext<UserMessageAreaNotification> context, CancellationToken cancellationToken = default)
        {
            published.Enqueue(context.Event);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Builds the request body with start and end at midnight UTC on the first of January of the
    /// given years.
    /// </summary>
    private static object Notification(Guid id, NotificationSeverity severity, int startYear, int endYear, string message) =>
        new { id, severity, startDate = new DateTime(startYear, 1, 1, 0, 0, 0, DateTimeKind.Utc), endDate = new DateTime(endYear, 1, 1, 0, 0, 0, DateTimeKind.Utc), message };

    [Fact]
    public async Task Notifications_are_stored_published_while_current_updated_deleted_and_audited()
    {
        var published = new ConcurrentQueue<UserMessageAreaNotification>();
        using var factory = host.WithWebHostBuilder(b => b.ConfigureTestServices(s =>
        {
            s.AddSingleton(published);
            // Registers the recorder through the bus options on the test factory's services only,
            // so the shared host is unaffected.
            new MessageBusOptions(s).RegisterInternalEventHandler<Recorder, UserMessageAreaNotification>();
        }));
        var client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = host.ClientFor(TestHost.Admin).DefaultRequestHeaders.Authorization;

        var created = await (await client.PostAsJsonAsync(Route, Notification(Guid.Empty, NotificationSeverity.Warning, 2020, 2100, "Maintenance tonight"))).Content.ReadFromJsonAsync<UserMessageAreaNotificationDto>();
        (await client.PostAsJsonAsync(Route, Notification(Guid.Empty, NotificationSeverity.Information, 2020, 2021, "Past"))).EnsureSuccessStatusCode();
        var current = await client.GetFromJsonAsync<UserMessageAreaNotificationDto[]>(Route);
        var updated = await client.PutAsJsonAsync(Route, Notification(created.Id, NotificationSeverity.Critical, 2020, 2100, "Maintenance now"));
        var deleted = await client.DeleteAsync($"{Route}/{created.Id}");

        Assert.NotEqual(Guid.Empty, created.Id);
        // Only the notification whose window contains the present is returned as current.
        Assert.Equal([created], current);
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Empty(await client.GetFromJsonAsync<UserMessageAreaNotificationDto[]>(Route));
        // Create publishes the first message. Update and delete each publish the updated message,
        // and the last event, from the delete, has an end date that is not after now.
        Assert.Equal(["Maintenance tonight", "Maintenance now", "Maintenance now"], published.Select(n => n.Message));
        Assert.All(published, n => Assert.Equal(created.Id, n.Id));
        Assert.True(published.Last().EndDate <= DateTime.UtcNow);

        var entries = await factory.Services.GetRequiredService<IAuditLogService>().GetLogsAsync(new AuditLogQuery { CategoryKey = "MessageAreaLog" });
        // Each action key ends with the notification's severity at that moment, so the delete is
        // logged as Critical after the update. The expired notification's creation is audited even
        // though it was not published.
        Assert.Equal(["MessageAreaCreatedWarning", "MessageAreaCreatedInformation", "MessageAreaUpdatedCritical", "MessageAreaDeletedCritical"], entries.Select(e => e.ActionKey));
        Assert.All(entries, e => Assert.Equal(TestHost.Admin, e.UserName));
        // The delete entry carries the message as its only argument.
        Assert.Equal(["Maintenance now"], entries[^1].Arguments);
    }

    [Fact]
    public async Task Unknown_ids_give_404_and_users_without_the_role_403()
    {
        var admin = host.ClientFor(TestHost.Admin);

        // Update and delete of an id that was never created both give 404, not 400.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync(Route, Notification(Guid.NewGuid(), NotificationSeverity.Warning, 2020, 2100, "x"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"{Route}/{Guid.NewGuid()}")).StatusCode);
        // The supervisor lacks the role that these routes require, for both reading and writing.
        Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientFor(TestHost.Supervisor).GetAsync(Route)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientFor(TestHost.Supervisor).PostAsJsonAsync(Route, Notification(Guid.Empty, NotificationSeverity.Warning, 2020, 2100, "x"))).StatusCode);
    }
}
