using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Widgets;


namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Code
{
    /// <summary>
    /// This case scenario should never happen, because we have the default dashboard generator to handle the not found case.
    /// However, it might happen if a user creates a dashboard, manually sets the generator key and then the related generator code is undeployed.
    /// The option to reveal this dashboard again is to either redeploy the generator or manually change the dashboard generator key to another key.
    /// </summary>
    internal class DashboardGeneratorNotFoundGenerator : IDashboardGenerator
    {
        /// <summary>
        /// The missing key is kept so the error message can name it.
        /// </summary>
        public DashboardGeneratorNotFoundGenerator(string generatorKey)
        {
            GeneratorKey = generatorKey;
        }

        public string GeneratorKey { get; }

        /// <summary>
        /// Never throws for the missing generator. It returns an error dashboard for the requested
        /// hierarchy node instead.
        /// </summary>
        public Task<AquavizDashboard> GenerateAsync(DashboardGenerationContext context)
        {
            // The key is formatted into the resource string as its first placeholder.
            return Task.FromResult(DashboardBuilder.Dashboard
                .WithHierarchyNodeId(context.HierarchyNodeId)
                .BuildError(string.Format(DashboardResources.DashboardCodeNotFound, GeneratorKey)));
        }
    }
}
