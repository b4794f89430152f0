using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    /// <summary>
    /// Gives each plot band context from one zone template its own fill colour, in the same order
    /// as the input.
    /// </summary>
    internal class DefaultChartPlotBandGenerationContextEnricher : IChartPlotBandGenerationContextEnricher
    {
        public ICollection<ChartPlotBandGenerationContext> Enrich(ChartZoneTemplate chartZoneTemplate, IEnumerable<ChartPlotBandGenerationContext> chartSeriesGenerationContexts, int plotBandNextAvailableIndex)
        {
            var enrichedPlotLineGenerationContexts = new List<ChartPlotBandGenerationContext>();

            // The position within this template's contexts; with the next free index it picks a
            // palette slot per band.
            var chartSeriesCurrentIndexInCurrentContext = 0;
            foreach (var plotLineGenerationContext in chartSeriesGenerationContexts)
            {
                // The colour resolver is looked up per context by the template's resolver key,
                // from that context's own service provider.
                var plotLineColorResolver = plotLineGenerationContext.ServiceProvider.ResolveDashboardTemplateResolver<IChartPlotBandColorResolver>(chartZoneTemplate.ResolverKey);

                // A fresh context is built from entity, attributes and services, so the colour is
                // set on a new object and the input context is left unchanged.
                var enrichedPlotLineGenerationContext = new GenerationContextBuilder<ChartPlotBandGenerationContext>()
                    .WithEntityInstance(plotLineGenerationContext.Entity)
                    .WithAttributes(plotLineGenerationContext.Attributes)
                    .WithServiceProvider(plotLineGenerationContext.ServiceProvider)
                    .Build();

                enrichedPlotLineGenerationContext.SetZoneColor(plotLineColorResolver.Resolve(chartZoneTemplate, enrichedPlotLineGenerationContext, chartSeriesCurrentIndexInCurrentContext, plotBandNextAvailableIndex));

                enrichedPlotLineGenerationContexts.Add(enrichedPlotLineGenerationContext);

                chartSeriesCurrentIndexInCurrentContext++;
            }

            // Empty input gives an empty list.
            return enrichedPlotLineGenerationContexts;
        }
    }
}
