/*
 * Registers workspace services: an in-memory analytic view repository as a singleton, and the
 * analytic view and hierarchy search services as scoped.
 */
using Microsoft.Extensions.DependencyInjection;
using Lordetro.Em2s.Application.Web.API.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Workspace;

namespace Microsoft.Extensions.DependencyInjection
{
    internal static class WorkspaceSetupExtensions
    {
        internal static IServiceCollection AddWorkspace(this IServiceCollection services)
        {
            // Registered as a singleton, so every scope shares one repository.
            services.AddSingleton<IAnalyticViewRepository, InMemoryAnalyticViewRepository>();
            return services
                .AddScoped<IAnalyticViewService, AnalyticViewService>()
                .AddScoped<IHierarchySearchService, HierarchySearchService>();
        }
    }
}
