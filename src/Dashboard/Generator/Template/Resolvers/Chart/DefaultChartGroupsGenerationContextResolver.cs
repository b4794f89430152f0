/*
 * Builds the chart group contexts for a chart widget by handing the group template and widget
 * context to the repeatable context resolver taken from the widget context's services.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartGroupsGenerationContextResolver : IChartGroupsGenerationContextResolver
    {
        public ICollection<ChartGroupGenerationContext> Resolve(
            ChartGroupTemplate chartGroupTemplate, 
            WidgetGenerationContext chartGenerationContext)
        {
            // ToList runs the repeat once, here, so callers get a fixed collection they can count
            // or iterate again without re-running the resolver.
            return chartGenerationContext.GetService<IRepeatableContextResolver>()
                .RepeatContext<ChartGroupGenerationContext>(
                    chartGroupTemplate,
                    chartGenerationContext)
                .ToList();
        }
    }
}
