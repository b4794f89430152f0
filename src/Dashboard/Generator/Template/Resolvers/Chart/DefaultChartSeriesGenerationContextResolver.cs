/*
 * Builds the colored series contexts for one chart series template within a chart group. It
 * repeats the group context over the template through IRepeatableContextResolver. It then hands
 * the results to IChartSeriesGenerationContextEnricher, both taken from the group context's
 * services, with chartSeriesNextAvailableIndex forwarded unchanged as the color offset.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartSeriesGenerationContextResolver : IChartSeriesGenerationContextResolver
    {
        public ICollection<ChartSeriesGenerationContext> Resolve(ChartSeriesTemplate chartSeriesTemplate, ChartGroupGenerationContext chartGroupGenerationContext, int chartSeriesNextAvailableIndex)
        {
            var repeatableContextResolver = chartGroupGenerationContext.GetService<IRepeatableContextResolver>();
            // ToList runs the repetition once, before enrichment iterates it.
            var entityGenerationContexts = repeatableContextResolver.RepeatContext<ChartSeriesGenerationContext>(chartSeriesTemplate, chartGroupGenerationContext).ToList();

            var chartSeriesGenerationContextEnricher = chartGroupGenerationContext.GetService<IChartSeriesGenerationContextEnricher>();

            return chartSeriesGenerationContextEnricher.Enrich(chartSeriesTemplate, entityGenerationContexts, chartSeriesNextAvailableIndex);
        }
    }
}
