/*
 * Builds the colored plot line contexts for one chart threshold template within a chart group. It
 * repeats the group context over the template through IRepeatableContextResolver. It then passes
 * the results to IChartPlotLineGenerationContextEnricher, both taken from the group context's
 * services, with plotLineNextAvailableIndex forwarded unchanged.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotLinesGenerationContextResolver : IChartPlotLinesGenerationContextResolver
    {
        public ICollection<ChartPlotLineGenerationContext> Resolve(ChartThresholdTemplate chartThresholdTemplate, ChartGroupGenerationContext chartGroupGenerationContext, int plotLineNextAvailableIndex)
        {
            var repeatableContextResolver = chartGroupGenerationContext.GetService<IRepeatableContextResolver>();
            // ToList runs the repetition once, before enrichment starts.
            var entityGenerationContexts = repeatableContextResolver.RepeatContext<ChartPlotLineGenerationContext>(chartThresholdTemplate, chartGroupGenerationContext).ToList();

            var plotLineGenerationContextEnricher = chartGroupGenerationContext.GetService<IChartPlotLineGenerationContextEnricher>();

            return plotLineGenerationContextEnricher.Enrich(chartThresholdTemplate, entityGenerationContexts, plotLineNextAvailableIndex);
        }
    }
}
