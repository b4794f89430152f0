// Stand-in for the missing platform: the dashboard generator contract and its registration.
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Dashboard.Generator;

public interface IDashboardGenerator
{
    Task<AquavizDashboard> GenerateAsync(DashboardGenerationContext context);
}

public class DashboardGeneratorRegistration
{
    public string GeneratorKey { get; init; }

    public Type ImplementationType { get; init; }
}
