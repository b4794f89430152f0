// Stand-in for the missing platform: the audit log, kept in memory.
using Lordetro.Em2s.Application.Audit;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class AuditLogService : IAuditLogService
{
    private readonly System.Collections.Concurrent.ConcurrentQueue<AuditLogEntry> entries = new();
    private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor;

    public AuditLogService(Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) => this.httpContextAccessor = httpContextAccessor;

    public Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args)
    {
        entries.Enqueue(new AuditLogEntry
        {
            Time = DateTime.UtcNow,
            UserName = httpContextAccessor.HttpContext?.User.Identity?.Name,
            CategoryKey = definition.Category.Key,
            ActionKey = definition.Key,
            Action = definition.Label,
            Arguments = args.Select(a => a?.ToString()).ToList()
        });
        return Task.CompletedTask;
    }

    public Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query) => Task.FromResult<IReadOnlyList<AuditLogEntry>>(entries
        .Where(e => (query.StartTime == null || e.Time >= query.StartTime) && (query.EndTime == null || e.Time <= query.EndTime))
        .Where(e => (query.UserName == null || e.UserName == query.UserName) && (query.CategoryKey == null || e.CategoryKey == query.CategoryKey) && (query.ActionKey == null || e.ActionKey == query.ActionKey))
        .ToList());
}

internal static class AuditStandInServiceCollectionExtensions
{
    public static IServiceCollection AddAuditStandIn(this IServiceCollection services) => services.AddSingleton<IAuditLogService, AuditLogService>();
}
