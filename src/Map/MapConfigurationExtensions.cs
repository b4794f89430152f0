using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Web.API.Map.Widget;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Web.API.Map
{
    [ExcludeFromCodeCoverage]
    internal static class MapConfigurationExtensions
    {
        public static RuntimeInitializationContext RegisterMapManagers(this RuntimeInitializationContext context)
        {
            context.Services.RegisterMapManagers();
            return context;
        }

        /// <summary>
        /// Scoped so each request resolves its own managers and the providers they pull from the
        /// container.
        /// </summary>
        public static IServiceCollection RegisterMapManagers(this IServiceCollection services)
        {
            services.AddScoped<IMapContentProviderManager, MapContentProviderManager>();
            services.AddScoped<IMapWidgetLayerBuilderManager, MapWidgetLayerBuilderManager>();
            return services;
        }
    }
}
