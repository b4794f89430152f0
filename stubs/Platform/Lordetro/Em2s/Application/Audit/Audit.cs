// Stand-in for the missing platform: audit log definitions, the audit service contract and its registration.
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Audit;

public sealed class AuditLogCategory
{
    private AuditLogCategory(string key, LocalizableString label)
    {
        Key = key;
        Label = label;
    }

    public string Key { get; }

    public LocalizableString Label { get; }

    public static AuditLogCategory Create(string key, LocalizableString label) => new(key, label);
}

public sealed class AuditLogActionDefinition
{
    private AuditLogActionDefinition(AuditLogCategory category, string key, LocalizableString label)
    {
        Category = category;
        Key = key;
        Label = label;
    }

    public AuditLogCategory Category { get; }

    public string Key { get; }

    public LocalizableString Label { get; }

    public static AuditLogActionDefinition Create(AuditLogCategory category, string key, LocalizableString label) => new(category, key, label);
}

/// <summary>One audited action: who did what, when, with which arguments.</summary>
public class AuditLogEntry
{
    public DateTime Time { get; init; }

    public string UserName { get; init; }

    public string CategoryKey { get; init; }

    public string ActionKey { get; init; }

    public string Action { get; init; }

    public IReadOnlyList<string> Arguments { get; init; } = [];
}

public class AuditLogQuery
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string UserName { get; set; }

    public string CategoryKey { get; set; }

    public string ActionKey { get; set; }
}

public interface IAuditLogService
{
    Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args);

    Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query);
}

public class AuditOptions
{
    private readonly IServiceCollection services;

    public AuditOptions(IServiceCollection services) => this.services = services;

    public AuditOptions RegisterAuditLogType(AuditLogActionDefinition definition)
    {
        services.AddSingleton(definition);
        return this;
    }
}

public static class AuditFeatureExtensions
{
    public static Features Audit(this Features features, Action<AuditOptions> configure)
    {
        configure(new AuditOptions(features.Services));
        return features;
    }
}
