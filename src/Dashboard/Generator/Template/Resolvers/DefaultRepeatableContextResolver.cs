/*
 * Expands a repeatable template into one generation context per entity. A template without repeat
 * configuration gets a single context copied from the incoming one. Otherwise the configuration
 * must hold non-empty entityTypeName and entityLevel strings, and the entities come from the
 * repeat resolver picked by the template's ResolverKey. Every new context shares the incoming
 * attributes and service provider.
 */
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

internal class DefaultRepeatableContextResolver : IRepeatableContextResolver
{
    private const string EntityTypeName = "entityTypeName";
    private const string EntityLevel = "entityLevel";

    public IEnumerable<T> RepeatContext<T>(RepeatableTemplateBase template, GenerationContextBase context)
        where T : GenerationContextBase, new()
    {
        var contextList = new List<T>();

        // With no repeat, return this context
        if (!template.HasRepeatConfiguration)
        {
            var createdContext = new GenerationContextBuilder<T>()
                .WithAttributes(context.Attributes)
                .WithServiceProvider(context.ServiceProvider)
                .WithEntityInstance(context.Entity)
                .Build();
            
            contextList.Add(createdContext);
            return contextList;
        }
        
        // A value that is present but is not a string counts as missing, because the as cast gives
        // null. Both checks throw before any resolver runs.
        if (!template.RepeatConfiguration.TryGetValue(EntityTypeName, out var entityTypeName) || string.IsNullOrEmpty(entityTypeName as string))
        {
            throw new DashboardBuilderException(DashboardResources.EntityTypeNameNotFoundInRepeatConfiguration);
        }
        
        if (!template.RepeatConfiguration.TryGetValue(EntityLevel, out var entityLevel) || string.IsNullOrEmpty(entityLevel as string))
        {
            throw new DashboardBuilderException(DashboardResources.EntityLevelNotFoundInRepeatConfiguration);
        }

        var entityList = EntityBaseExtensions.GetEntityBaseByAttributes(context, template);

        // An empty entity list gives an empty result, so the template produces no contexts.
        foreach (var e in entityList)
        {
            contextList.Add(new GenerationContextBuilder<T>()
                .WithAttributes(context.Attributes)
                .WithServiceProvider(context.ServiceProvider)
                .WithEntityInstance(e)
                .Build());
        }
        
        return contextList;
    }
}
