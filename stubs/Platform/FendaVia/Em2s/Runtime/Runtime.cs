// Stand-in for the missing platform: what the runtime hands a module while it starts.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Runtime;

public class RuntimeInitializationContext
{
    public RuntimeInitializationContext(IServiceCollection services, IConfiguration configuration)
    {
        Services = services;
        Configuration = configuration;
        Features = new Features(this);
    }

    public IServiceCollection Services { get; }

    public IConfiguration Configuration { get; }

    public Features Features { get; }
}

/// <summary>The entry point of the features that modules configure (extended by each feature's namespace).</summary>
public class Features
{
    public Features(RuntimeInitializationContext context) => Context = context;

    public RuntimeInitializationContext Context { get; }

    public IServiceCollection Services => Context.Services;
}

public interface ILicenseInfoProvider
{
    bool IsLicenseValidOrLicenseCheckDisabled();
}

/// <summary>The licence server stand-in: there is no licence, and the check is never disabled.</summary>
public sealed class LicenseInfoProvider : ILicenseInfoProvider
{
    public bool IsLicenseValidOrLicenseCheckDisabled() => false;
}

public class ModuleInfo
{
    public string ModuleDisplayNameInVersion { get; init; }

    public Version Version { get; init; }

    public bool ShowVersion { get; init; }
}

public interface IModuleService
{
    IEnumerable<ModuleInfo> GetModules();
}

public interface IRuntimeScheduler
{
    FendaVia.Em2s.Execution.ITaskInstance Run(FendaVia.Em2s.Execution.IExecutionContext executionContext, LocalizableString name, Func<FendaVia.Em2s.Execution.ITaskExecutionContext, FendaVia.Em2s.Execution.ITaskWorkflow> factory, FendaVia.Em2s.Execution.ManualTaskOptions options);
}
