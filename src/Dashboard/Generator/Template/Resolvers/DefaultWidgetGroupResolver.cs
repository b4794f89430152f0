/*
 * Produces the widget group contexts for a page by handing the group template and page context to
 * the repeatable context resolver from the page context's services, then copying the result into a
 * list.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers
{
    internal class DefaultWidgetGroupResolver : IWidgetGroupResolver
    {
        /// <summary>
        /// Resolves the specified widget group template.
        /// </summary>
        /// <param name="widgetGroupTemplate">The widget group template.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public ICollection<WidgetGroupGenerationContext> Resolve(
            WidgetGroupTemplate widgetGroupTemplate,
            PageGenerationContext context)
        {
            // The list is built at once, so the repeat runs exactly once per call.
            return context.GetService<IRepeatableContextResolver>()
                .RepeatContext<WidgetGroupGenerationContext>(
                    widgetGroupTemplate, 
                    context)
                .ToList();
        }
    }
}
