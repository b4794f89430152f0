/*
 * Produces the contexts for an XY chart axis template by having the repeatable context resolver
 * from the widget context's services repeat that widget context, returning the result as a list.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.XyChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.XyChart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.XyChart
{
    internal class DefaultXyChartAxisGenerationContextResolver : IXyChartAxisGenerationContextResolver
    {
        public ICollection<XyChartAxisGenerationContext> Resolve(XyChartAxisTemplateBase xyAxisTemplate, WidgetGenerationContext widgetGenerationContext)
        {
            // Copying into a list means the repeat is evaluated here, once, and not later when the
            // caller iterates.
            return widgetGenerationContext
                .GetService<IRepeatableContextResolver>()
                .RepeatContext<XyChartAxisGenerationContext>(
                    xyAxisTemplate,
                    widgetGenerationContext)
                .ToList();
        }
    }
}
