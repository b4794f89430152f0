/*
 * Gives each chart series context made from a series template its series color. For every incoming
 * context it looks up the color resolver registered under the template's resolver key. It builds a
 * new context from only the entity, attributes and service provider of the incoming one, then
 * stores the color the resolver returns on that new context.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartSeriesGenerationContextEnricher : IChartSeriesGenerationContextEnricher
    {
        public ICollection<ChartSeriesGenerationContext> Enrich(ChartSeriesTemplate chartSeriesTemplate, IEnumerable<ChartSeriesGenerationContext> chartSeriesGenerationContexts, int chartSeriesNextAvailableIndex)
        {
            var enrichedChartSeriesGenerationContexts = new List<ChartSeriesGenerationContext>();

            // Counts series within this call from 0. The count goes to the color resolver with
            // chartSeriesNextAvailableIndex, which stays fixed for the whole call, so the default
            // resolver reads palette slots offset by that amount.
            var chartSeriesCurrentIndexInCurrentContext = 0;
            foreach (var chartSeriesGenerationContext in chartSeriesGenerationContexts)
            {
                var chartSeriesColorResolver = chartSeriesGenerationContext.ServiceProvider.ResolveDashboardTemplateResolver<IChartSeriesColorResolver>(chartSeriesTemplate.ResolverKey);

                var enrichedChartSeriesGenerationContext = new GenerationContextBuilder<ChartSeriesGenerationContext>()
                    .WithEntityInstance(chartSeriesGenerationContext.Entity)
                    .WithAttributes(chartSeriesGenerationContext.Attributes)
                    .WithServiceProvider(chartSeriesGenerationContext.ServiceProvider)
                    .Build();

                enrichedChartSeriesGenerationContext.SetSeriesColor(chartSeriesColorResolver.Resolve(chartSeriesTemplate, enrichedChartSeriesGenerationContext, chartSeriesCurrentIndexInCurrentContext, chartSeriesNextAvailableIndex));

                enrichedChartSeriesGenerationContexts.Add(enrichedChartSeriesGenerationContext);

                chartSeriesCurrentIndexInCurrentContext++;
            }

            // One output per input, in input order; an empty input gives an empty list.
            return enrichedChartSeriesGenerationContexts;
        }
    }
}
