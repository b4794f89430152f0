/*
 * Chooses the entities that a repeatable template repeats over, relative to the context's entity.
 * The template's repeat configuration supplies a required entity type name and an optional level.
 * Child, Parent and ParentChild each pick a different lookup, and any other level is logged and
 * then thrown as a DashboardBuilderException.
 */
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers
{
    /// <summary>
    /// Default repeat context level resolver
    /// </summary>
    public class DefaultRepeatContextLevelResolver : IRepeatContextLevelResolver
    {
        /// <summary>
        /// Keys read from the template's RepeatConfiguration dictionary.
        /// </summary>
        private const string EntityTypeName = "entityTypeName";
        private const string EntityLevel = "entityLevel";

        /// <summary>
        /// Resolves the repeat context entity.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="template">The template.</param>
        /// <returns></returns>
        /// <exception cref="DashboardBuilderException">The entity level is not supported.</exception>
        public IEnumerable<EntityBase> Resolve(
            GenerationContextBase context,
            RepeatableTemplateBase template)
        {
            // Stays empty when the entityLevel key is absent, which matches no case, so a template
            // without a level ends in the exception below.
            var entityLevelType = string.Empty;

            if (template.RepeatConfiguration.ContainsKey(EntityLevel))
            {
                entityLevelType = template.RepeatConfiguration[EntityLevel].ToString();
            }

            // Unlike the level, this key is read without a ContainsKey check, so it must be
            // present in every repeat configuration.
            var typeName = template.RepeatConfiguration[EntityTypeName].ToString();

            switch (entityLevelType)
            {
                case "Child":
                    return context.Entity.GetAllChildEntitiesOfType(context, typeName);
                case "Parent":
                    return new []{ context.Entity.FirstParent(o => o.InheritsFromType(typeName))};
                case "ParentChild":
                    return context.Entity.GetEntityOnParentChildren(context, typeName);
                default:
                    // The logger is created only on this failure path, and the same localized
                    // message is both logged and thrown.
                    var logger = context.GetService<ILoggerFactory>().CreateLogger<DefaultRepeatContextLevelResolver>();
                    var exceptionMessage = DashboardResources.DashboardRepeatEntityLevelNotSupported.FormatCurrentUICulture(entityLevelType);
                    logger.LogError(exceptionMessage);
                    
                    throw new DashboardBuilderException(exceptionMessage);
            }
        }
    }
}
