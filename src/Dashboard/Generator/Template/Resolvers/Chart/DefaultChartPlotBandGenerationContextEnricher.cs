/*
 * Gives each plot band context made from a chart zone template its zone color. For every incoming
 * context it looks up the color resolver registered under the template's resolver key. It builds a
 * new context from only the entity, attributes and service provider of the incoming one, then
 * stores the color the resolver returns on that new context.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotBandGenerationContextEnricher : IChartPlotBandGenerationContextEnricher
    {
        public ICollection<ChartPlotBandGenerationContext> Enrich(ChartZoneTemplate chartZoneTemplate, IEnumerable<ChartPlotBandGenerationContext> chartPlotBandGenerationContexts, int plotBandNextAvailableIndex)
        {
            var enrichedPlotBandGenerationContexts = new List<ChartPlotBandGenerationContext>();

            // Counts bands within this call from 0. The count goes to the color resolver together
            // with plotBandNextAvailableIndex, which stays the same for the whole call.
            var chartPlotBandCurrentIndexInCurrentContext = 0;
            foreach (var plotBandGenerationContext in chartPlotBandGenerationContexts)
            {
                var plotBandColorResolver = plotBandGenerationContext.ServiceProvider.ResolveDashboardTemplateResolver<IChartPlotBandColorResolver>(chartZoneTemplate.ResolverKey);

                var enrichedPlotBandGenerationContext = new GenerationContextBuilder<ChartPlotBandGenerationContext>()
                    .WithEntityInstance(plotBandGenerationContext.Entity)
                    .WithAttributes(plotBandGenerationContext.Attributes)
                    .WithServiceProvider(plotBandGenerationContext.ServiceProvider)
                    .Build();

                enrichedPlotBandGenerationContext.SetZoneColor(plotBandColorResolver.Resolve(chartZoneTemplate, enrichedPlotBandGenerationContext, chartPlotBandCurrentIndexInCurrentContext, plotBandNextAvailableIndex));

                enrichedPlotBandGenerationContexts.Add(enrichedPlotBandGenerationContext);

                chartPlotBandCurrentIndexInCurrentContext++;
            }

            // One output per input, in input order; an empty input gives an empty list.
            return enrichedPlotBandGenerationContexts;
        }
    }
}
