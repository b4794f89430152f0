using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Search
{
    /// <summary>
    /// Provides methods for registering em2s specific default service implementations.
    /// </summary>
    internal static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the em2s default service implementations if they are not registered already.
        /// </summary>
        /// <param name="services">The service collection.</param>
        /// <returns>The updated service collection.</returns>
        public static IServiceCollection AddEm2sSearch(this IServiceCollection services)
        {
            // Needed for the named search source options the provider reads.
            services.AddOptions();
            // Transient registrations: each resolution gives a new service and provider, and
            // sources are still resolved per call.
            services.AddTransient<ISearchService, SearchService>();
            services.AddTransient<ISearchSourceProvider, SearchSourceProvider>();
            return services;
        }
    }
}
