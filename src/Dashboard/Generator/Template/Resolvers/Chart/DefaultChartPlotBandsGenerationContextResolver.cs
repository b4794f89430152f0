/*
 * Builds the colored plot band contexts for one chart zone template within a chart group. It
 * repeats the group context over the template through IRepeatableContextResolver. It then hands
 * the results to IChartPlotBandGenerationContextEnricher, both taken from the group context's
 * services, and passes plotBandNextAvailableIndex through unchanged.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotBandsGenerationContextResolver : IChartPlotBandsGenerationContextResolver
    {
        public ICollection<ChartPlotBandGenerationContext> Resolve(ChartZoneTemplate chartZoneTemplate, ChartGroupGenerationContext chartGroupGenerationContext, int plotBandNextAvailableIndex)
        {
            var repeatableContextResolver = chartGroupGenerationContext.GetService<IRepeatableContextResolver>();
            // ToList runs the repetition once, before enrichment starts.
            var entityGenerationContexts = repeatableContextResolver.RepeatContext<ChartPlotBandGenerationContext>(chartZoneTemplate, chartGroupGenerationContext).ToList();

            var plotBandGenerationContextEnricher = chartGroupGenerationContext.GetService<IChartPlotBandGenerationContextEnricher>();

            return plotBandGenerationContextEnricher.Enrich(chartZoneTemplate, entityGenerationContexts, plotBandNextAvailableIndex);
        }
    }
}
