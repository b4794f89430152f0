/*
 * Finds entities and time series around an entity during dashboard generation. A time series is
 * looked up by property name in three sources, tried in order, and the first match wins: attached
 * scalar time series mappings keyed by tag, entity-reference data members named with a
 * "TimeSeries" suffix, and tagged child ScalarTimeSeries. The hierarchy helpers either walk the
 * Parent chain or ask the hierarchy service for workspace descendants. Types are matched by name,
 * ignoring case, and base classes count.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Entities;
using Lordetro.Em2s.Application.Hierarchy;
using FendaVia.Em2s;
using FendaVia.Em2s.Core;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

internal static class EntityBaseExtensions
{
    /// <summary>
    /// The template's ResolverKey chooses the resolver, so the entities returned depend entirely on
    /// the IRepeatContextLevelResolver registered under that key.
    /// </summary>
    internal static IEnumerable<EntityBase> GetEntityBaseByAttributes(GenerationContextBase context,
        RepeatableTemplateBase template)
    {
        var resolver = context.ServiceProvider.ResolveDashboardTemplateResolver<IRepeatContextLevelResolver>(template.ResolverKey);
        return resolver.Resolve(context, template);
    }
    
    internal static TimeSeriesBase? GetTimeSeriesByPropertyName(this EntityBase entity, IEntityStore entityStore,
        string timeSeriesPropertyName, bool throwIfNotFound = false)
    {
        return GetTimeSeriesByPropertyName(entity, entityStore.Entities, timeSeriesPropertyName, throwIfNotFound);
    }

    /// <summary>
    /// Uses the workspace hierarchy rather than the Parent chain: it finds the node for entity.Id
    /// and keeps only the descendants that pass InheritsFromType.
    /// </summary>
    internal static IEnumerable<EntityBase> GetAllChildEntitiesOfType(this EntityBase entity, GenerationContextBase context, string entityTypeName)
    {
        var hierarchyService = context.GetService<IHierarchyService>();
        var hierarchyDefinition = hierarchyService.GetDefinition(DefaultHierarchyDefinitions.WorkspaceHierarchy);
        return hierarchyService.GetNode(hierarchyDefinition, entity.Id).SelectEntities<EntityBase>(HierarchyLevel.Descendants).Where(p => p.InheritsFromType(entityTypeName));
    }
    
    /// <summary>
    /// The search starts at the direct parent and never at the entity itself. With no predicate the
    /// direct parent is returned, and when no ancestor matches the loop ends with null.
    /// </summary>
    internal static EntityBase? FirstParent(this EntityBase childEntity, Func<EntityBase, bool>? predicate = null)
    {
        var parentEntity = childEntity.Parent;
        while (parentEntity is not null)
        {
            if (predicate is null || predicate(parentEntity))
                break;
            
            parentEntity = parentEntity.Parent;
        }
        return parentEntity;
    }

    internal static bool InheritsFromType(this EntityBase entity, string baseType)
    {
        // Walks from the runtime type up through its base types and stops before EntityBase, so
        // "EntityBase" always gives false, as does a null entity; for a type Derived : Middle :
        // EntityBase, "middle" gives true.
        for (var t = entity?.GetType(); t != null && t != typeof(EntityBase); t = t.BaseType)
            if (t.Name.Equals(baseType, StringComparison.OrdinalIgnoreCase))
                return true;
        return false;
    }

    /// <summary>
    /// Takes the direct parent and returns all of its descendants of the type, so the result can
    /// include the entity itself and any matching siblings.
    /// </summary>
    internal static IEnumerable<EntityBase> GetEntityOnParentChildren(this EntityBase entity,
        GenerationContextBase context, string entityTypeName)
    {
        var parentEntity = entity.FirstParent();

        if (parentEntity == null)
            throw new InvalidOperationException("entity parent cannot be null");

        return parentEntity.GetAllChildEntitiesOfType(context, entityTypeName);
    }
    
    private static TimeSeriesBase? GetTimeSeriesByPropertyName(this EntityBase entity, IEnumerable<EntityBase> entities,
        string timeSeriesPropertyName, bool throwIfNotFound = false)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(timeSeriesPropertyName);

        var ts = entity.GetAttachedScalarTimeSeriesMappings(entities).Select(a => new KeyValuePair<string, ScalarTimeSeries>(a.Tag, a.TimeSeries))
            .FirstOrDefault(ts => ts.Key.Equals(timeSeriesPropertyName, StringComparison.OrdinalIgnoreCase));

        // FirstOrDefault yields the default pair, whose key is null, when nothing matches. A real
        // match always has a non-null key, so comparing with default tells the two cases apart.
        if (!ts.Equals(default(KeyValuePair<string, ScalarTimeSeries>)))
        {
            return ts.Value;
        }
        
        // Embedded references are keyed by their DataMember name, so a lookup for "Flow" matches a
        // member named "FlowTimeSeries", ignoring case.
        ts = entity.GetEmbeddedAndExternalTimeSeries().
            FirstOrDefault(ts => ts.Key.Equals(timeSeriesPropertyName + "TimeSeries", StringComparison.OrdinalIgnoreCase));

        if (!ts.Equals(default(KeyValuePair<string, ScalarTimeSeries>)))
        {
            return ts.Value;
        }
        
        // A child series with several tags can be found under any one of them.
        ts = entity.GetTaggedExternalTimeSeries(entities).
            FirstOrDefault(ts => ts.Key.Equals(timeSeriesPropertyName, StringComparison.OrdinalIgnoreCase));

        if (!ts.Equals(default(KeyValuePair<string, ScalarTimeSeries>)))
        {
            return ts.Value;
        }

        // Reached only after all three sources miss; by default the method returns null instead of
        // throwing.
        if (throwIfNotFound)
        {
            throw new InvalidOperationException($"time series with property name {timeSeriesPropertyName} not found on entity {entity.Name} of type {entity.GetType()}");
        }
        
        return null;
    }

    
    /// <summary>
    /// The method is lazy, so properties are read only as the caller enumerates and FirstOrDefault
    /// stops at the first matching member. The value is the referenced Instance cast with as, which
    /// gives null when that instance is not a ScalarTimeSeries.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, ScalarTimeSeries>> GetEmbeddedAndExternalTimeSeries(
        this EntityBase entity)
    {
        var idReferenceProperties = GetDataMemberProperties(entity).Where(p =>
                typeof(IEntityReference).IsAssignableFrom(p.PropertyType));
        
        foreach (var idReferenceProperty in idReferenceProperties)
        {
            var entityReference = (IEntityReference?)idReferenceProperty.GetValue(entity, null);
            
            if (entityReference is not null && typeof(ScalarTimeSeries).IsAssignableFrom(entityReference.Type))
            {
                var dataMemberAttribute = idReferenceProperty.GetCustomAttribute<DataMemberAttribute>();
                
                if (dataMemberAttribute is not null)
                    yield return new KeyValuePair<string, ScalarTimeSeries>(dataMemberAttribute.Name,
                        entityReference.Instance as ScalarTimeSeries);
            }
        }
    }

    /// <summary>
    /// Goes through the whole entity sequence looking for ScalarTimeSeries whose Parent is this
    /// entity. Series with no ScalarTimeSeriesTags attached are skipped.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, ScalarTimeSeries>> GetTaggedExternalTimeSeries(this EntityBase entity, IEnumerable<EntityBase> entities)
    {
        var directTimeSeries = entities.OfType<ScalarTimeSeries>()
            .Where(e => e.Parent == entity);

        foreach (var ts in directTimeSeries)
        {
            ts.TryGetAttachedProperty(out ScalarTimeSeriesTags? timeSeriesTags);
            if (timeSeriesTags is not null)
            {
                foreach (var tag in timeSeriesTags.Tags)
                {
                    yield return new KeyValuePair<string, ScalarTimeSeries>(tag, ts);
                }
            }
        }
    }

    private static ICollection<PropertyInfo> GetDataMemberProperties(object entity)
    {
        return ReflectionHelper.GetProperties(entity.GetType()).Where(p => p.IsDataMember()).ToList();
    }
}
