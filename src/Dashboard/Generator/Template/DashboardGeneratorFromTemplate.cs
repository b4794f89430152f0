using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template;

internal class DashboardGeneratorFromTemplate : IDashboardGenerator
{
    public Task<AquavizDashboard> GenerateAsync(DashboardGenerationContext context) => throw new NotImplementedException();
}
