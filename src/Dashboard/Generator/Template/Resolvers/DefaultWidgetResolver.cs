/*
 * Expands a widget template into its generation contexts: the repeatable context resolver from the
 * given context's services repeats that context, and the result is copied into a list.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

internal class DefaultWidgetResolver:IWidgetResolver
{
    public ICollection<WidgetGenerationContext> Resolve(WidgetTemplateBase template, GenerationContextBase context)
    {
        return context.GetService<IRepeatableContextResolver>()
            .RepeatContext<WidgetGenerationContext>(
                template,
                context)
            .ToList();
    }
}
