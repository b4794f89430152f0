// Stand-in for the missing platform: the audit log, kept in memory.
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Identity.HttpClients;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

/// <summary>Keeps the entries of registered actions, for the user of the current request.</summary>
public class AuditLogService : IAuditLogService
{
    private readonly List<AuditLogEntry> entries = [];
    private readonly IEnumerable<AuditLogActionDefinition> definitions;
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly ITimeService timeService;

    public AuditLogService(IEnumerable<AuditLogActionDefinition> definitions, IHttpContextAccessor httpContextAccessor, ITimeService timeService)
    {
        this.definitions = definitions;
        this.httpContextAccessor = httpContextAccessor;
        this.timeService = timeService;
    }

    /// <summary>Definitions are matched by key, as callers may build a new instance for each call.</summary>
    public Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args)
    {
        var registered = definitions.FirstOrDefault(d => d.Key == definition.Key) ?? throw new InvalidOperationException($"The audit log type '{definition.Key}' is not registered.");
        var entry = new AuditLogEntry
        {
            Time = timeService.GetCurrentUtcTime(),
            UserName = httpContextAccessor.HttpContext?.User.Identity?.Name,
            CategoryKey = registered.Category.Key,
            ActionKey = registered.Key,
            Action = registered.Label.Value,
            Arguments = args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)).ToList()
        };
        lock (entries)
        {
            entries.Add(entry);
        }

        return Task.CompletedTask;
    }

    public Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query)
    {
        lock (entries)
        {
            return Task.FromResult<IReadOnlyList<AuditLogEntry>>(entries
                .Where(e => (query.StartTime == null || e.Time >= query.StartTime) && (query.EndTime == null || e.Time <= query.EndTime))
                .Where(e => (query.UserName == null || e.UserName == query.UserName) && (query.CategoryKey == null || e.CategoryKey == query.CategoryKey) && (query.ActionKey == null || e.ActionKey == query.ActionKey))
                .ToList());
        }
    }
}

internal static class AuditStandInServiceCollectionExtensions
{
    public static IServiceCollection AddAuditStandIn(this IServiceCollection services) =>
        services.AddSingleton<IAuditLogService, AuditLogService>().AddSingleton<IAuthLogClient, AuthLogClient>();
}
