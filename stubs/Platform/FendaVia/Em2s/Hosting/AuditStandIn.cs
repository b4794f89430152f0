// Stand-in for the missing platform: the audit log, kept in memory.
using Lordetro.Em2s.Application.Audit;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class AuditLogService : IAuditLogService
{
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly List<AuditLogEntry> entries = [];

    public AuditLogService(IHttpContextAccessor httpContextAccessor) => this.httpContextAccessor = httpContextAccessor;

    /// <summary>Keeps an entry for the user of the current request.</summary>
    public Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args)
    {
        lock (entries)
        {
            entries.Add(new AuditLogEntry
            {
                Time = DateTime.UtcNow,
                UserName = httpContextAccessor.HttpContext?.User?.Identity?.Name,
                CategoryKey = definition.Category.Key,
                ActionKey = definition.Key,
                Action = definition.Label,
                Arguments = args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)).ToList()
            });
        }

        return Task.CompletedTask;
    }

    /// <summary>The entries that match every criterion the query sets.</summary>
    public Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query)
    {
        lock (entries)
        {
            return Task.FromResult<IReadOnlyList<AuditLogEntry>>(entries.Where(e =>
                (query.StartTime == null || e.Time >= query.StartTime) && (query.EndTime == null || e.Time <= query.EndTime)
                && (query.UserName == null || e.UserName == query.UserName) && (query.CategoryKey == null || e.CategoryKey == query.CategoryKey)
                && (query.ActionKey == null || e.ActionKey == query.ActionKey)).ToList());
        }
    }
}

internal static class AuditStandInServiceCollectionExtensions
{
    public static IServiceCollection AddAuditStandIn(this IServiceCollection services) => services.AddSingleton<IAuditLogService, AuditLogService>();
}
