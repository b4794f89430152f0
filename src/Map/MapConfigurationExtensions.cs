using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.BuildingBlocks.Json;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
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
        /// container. A query's source is read as the source type registered under its type.
        /// </summary>
        public static IServiceCollection RegisterMapManagers(this IServiceCollection services)
        {
            services.AddScoped<IMapContentProviderManager, MapContentProviderManager>();
            services.AddScoped<IMapWidgetLayerBuilderManager, MapWidgetLayerBuilderManager>();
            services.AddOptions<JsonOptions>().Configure<IEnumerable<MapContentProviderRegistration>>((options, registrations) =>
                options.JsonSerializerOptions.Converters.Add(new JsonTypeConverter<MapContentSourceBase>(
                    type => registrations.FirstOrDefault(r => r.MapSourceId == type)?.MapSourceType, type => new MapContentSourceBase { Type = type })));
            return services;
        }
    }
}
