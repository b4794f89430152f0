/*
 * Hands out the single IDashboardTemplateProvider injected at construction. The context argument
 * is never consulted, so every call returns that same instance.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template;

internal class DefaultDashboardTemplateProviderFactory : IDashboardTemplateProviderFactory
{
    private readonly IDashboardTemplateProvider dashboardTemplateProvider;

    public DefaultDashboardTemplateProviderFactory(IDashboardTemplateProvider dashboardTemplateProvider)
    {
        this.dashboardTemplateProvider = dashboardTemplateProvider;
    }

    public IDashboardTemplateProvider Create(DashboardGenerationContext context)
    {
        return this.dashboardTemplateProvider;
    }
}
