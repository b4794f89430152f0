/*
 * Returns an empty dashboard name and builds the page context by copying the attributes, service
 * provider and entity from the dashboard context.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

internal class DefaultDashboardResolver : IDashboardResolver
{
    public string GetDashboardName(DashboardTemplate dashboardTemplate, DashboardGenerationContext context)
    {
        return string.Empty;
    }

    public PageGenerationContext Resolve(DashboardTemplate template, DashboardGenerationContext context)
    {
        return new GenerationContextBuilder<PageGenerationContext>()
            .WithAttributes(context.Attributes)
            .WithServiceProvider(context.ServiceProvider)
            .WithEntityInstance(context.Entity)
            .Build();
    }
}
