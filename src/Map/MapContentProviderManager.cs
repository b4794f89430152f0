/*
 * Maps each map source id to the provider type registered for it and resolves that provider from
 * the container on request. The constructor refuses any source id claimed by more than one
 * provider type. GetProvider reports an unknown id and an unresolvable provider type with two
 * different exceptions.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Lordetro.Em2s.Application.Web.API.Map
{
    internal class MapContentProviderManager : IMapContentProviderManager
    {
        private readonly ConcurrentDictionary<string, Type> providers;
        private readonly IServiceProvider serviceProvider;

        public MapContentProviderManager(IEnumerable<MapContentProviderRegistration> registrations, IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;

            // Grouping first means two registrations for the same id form one entry holding a
            // two-element array, which the check below rejects.
            var registrationsByMapType = registrations
                .GroupBy(r => r.MapSourceId, r => r.MapContentProviderType)
                .ToDictionary(g => g.Key, g => g.ToArray());

            var duplicateMapSourceRegistrations = registrationsByMapType
                .Where(r => r.Value.Length > 1)
                .ToArray();
            if (duplicateMapSourceRegistrations.Length > 0)
            {
                // Every duplicated id goes into one comma-separated message, so a single failure
                // reports all conflicts.
                var mapId = string.Join(",", duplicateMapSourceRegistrations.Select(r => r.Key));
                throw new ConfigurationErrorsException($"Multiple service registrations found for map type : {mapId}");
            }

            // After the duplicate check each array has exactly one type, so index 0 is the whole
            // group.
            providers = new ConcurrentDictionary<string, Type>(registrationsByMapType.Select(t => new KeyValuePair<string, Type>(t.Key, t.Value[0])));
        }

        public IMapContentProvider GetProvider(string mapTypeId)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(mapTypeId, nameof(mapTypeId));

            if (!this.providers.TryGetValue(mapTypeId, out var providerType))
            {
                throw new MapContentProviderNotfoundException($"Provider for map type id {mapTypeId} : not found");
            }
            var resolvedProvider = this.serviceProvider.GetService(providerType);
            if (resolvedProvider == null)
            {
                // A type known here but missing from the container is a configuration fault, not
                // an unknown map type.
                throw new ConfigurationErrorsException($"Type of provider {providerType.FullName} not registered in the service container");
            }
            return (IMapContentProvider)resolvedProvider;
        }
    }
}
