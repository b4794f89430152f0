// Stand-in for the missing platform: the clock, the installed modules and the root service provider.
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.Configuration;
using TimeZoneConverter;

namespace FendaVia.Em2s.Hosting;

/// <summary>The system clock, in UTC, with the time zone of the configuration.</summary>
public class TimeService : ITimeService
{
    public const string TimeZoneKey = "Em2s:TimeZone";

    public TimeService(IConfiguration configuration)
    {
        var zone = configuration[TimeZoneKey];
        TimeZone = string.IsNullOrWhiteSpace(zone) ? TimeZoneInfo.Utc : TZConvert.GetTimeZoneInfo(zone);
    }

    public TimeZoneInfo TimeZone { get; }

    public DateTime GetCurrentUtcTime() => DateTime.UtcNow;

    public DateTime GetCurrentLocalTime() => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZone);
}

/// <summary>The modules of the platform that show their version.</summary>
public class ModuleService : IModuleService
{
    public IEnumerable<ModuleInfo> GetModules() =>
    [
        new ModuleInfo { ModuleDisplayNameInVersion = "Web API", Version = typeof(ModuleService).Assembly.GetName().Version, ShowVersion = true }
    ];
}

public class RootServiceProvider : IRootServiceProvider
{
    public RootServiceProvider(IServiceProvider serviceProvider) => ServiceProvider = serviceProvider;

    public IServiceProvider ServiceProvider { get; }
}
