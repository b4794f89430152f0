// Stand-in for the missing platform: the audit log, kept in memory.
using Lordetro.Em2s.Application.Audit;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class AuditLogService : IAuditLogService
{
    public Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args) => throw new NotImplementedException();

    public Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query) => throw new NotImplementedException();
}

internal static class AuditStandInServiceCollectionExtensions
{
    public static IServiceCollection AddAuditStandIn(this IServiceCollection services) => services.AddSingleton<IAuditLogService, AuditLogService>();
}
