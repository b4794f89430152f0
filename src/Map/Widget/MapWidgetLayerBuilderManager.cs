/*
 * Maps layer type ids to builder types taken from the registrations, and resolves a builder
 * instance from the service provider on each request. The map is fixed in the constructor, which
 * rejects any type id registered more than once. GetBuilder throws when the id is unknown or when
 * the container cannot resolve the builder type.
 */
using Microsoft.AspNetCore.SignalR;
using Lordetro.Em2s.Application.Configuration.Abstractions.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Widgets.Map;
using FendaVia.Em2s;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget;

internal class MapWidgetLayerBuilderManager : IMapWidgetLayerBuilderManager
{
    private readonly ConcurrentDictionary<string, Type> builders;
    private readonly IServiceProvider serviceProvider;

  

    public MapWidgetLayerBuilderManager(IEnumerable<MapWidgetLayerBuilderRegistration> registrations,
       IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;

        // Grouping gathers every builder registered for one type id. For example, an id registered
        // with builders B1 and B2 maps to [B1, B2], which the next check reports.
        var layerBuilderRegistrationByType = registrations
            .GroupBy(r => r.LayerTypeId, g => g.Builder)
            .ToDictionary(g => g.Key, g => g.ToArray());

        var multipleRegisteredLayers = layerBuilderRegistrationByType.Where(r => r.Value.Length > 1).ToArray(); ;

        if (multipleRegisteredLayers.Length > 0)
        {



            var types = string.Join(",", multipleRegisteredLayers.Select(r => r.Key));
            throw new ConfigurationErrorsException($"Multiple service registrations found for layer type : {types}");
        }

        // After the duplicate check, each group holds exactly one builder type.
        builders = new ConcurrentDictionary<string, Type>(layerBuilderRegistrationByType.Select(t => new KeyValuePair<string, Type>(t.Key, t.Value[0])));
    }

    public IMapWidgetLayerBuilder GetBuilder(string layerTypeId)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(layerTypeId, nameof(layerTypeId));

        if(!builders.TryGetValue(layerTypeId, out var builderType))
        {
            throw new MapWidgetLayerBuilderNotfoundException($"Builder for layer type id {layerTypeId} not found");
        }

        // Nothing is cached, so each call asks the container and the builder's lifetime follows
        // its service registration.
        var builder = serviceProvider.GetService(builderType);
        if(builder is null)
        {
            throw new ConfigurationErrorsException($"Type of builder {builderType.FullName} not registered in the service container");
        }

        return (IMapWidgetLayerBuilder)builder;
    }
}
