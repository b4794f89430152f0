/*
 * Gives each plot line context made from a chart threshold template its line color. For every
 * incoming context it looks up the color resolver registered under the template's resolver key. It
 * builds a new context from only the entity, attributes and service provider of the incoming one,
 * then stores the color the resolver returns on that new context.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotLineGenerationContextEnricher : IChartPlotLineGenerationContextEnricher
    {
        public ICollection<ChartPlotLineGenerationContext> Enrich(ChartThresholdTemplate chartThresholdTemplate, IEnumerable<ChartPlotLineGenerationContext> chartPlotLineGenerationContexts, int plotLineNextAvailableIndex)
        {
            var enrichedPlotLineGenerationContexts = new List<ChartPlotLineGenerationContext>();

            // Counts lines within this call from 0. The count goes to the color resolver together
            // with plotLineNextAvailableIndex, which stays the same for the whole call.
            var chartPlotLineIndexInCurrentContext = 0;
            foreach (var plotLineGenerationContext in chartPlotLineGenerationContexts)
            {
                var plotLineColorResolver = plotLineGenerationContext.ServiceProvider.ResolveDashboardTemplateResolver<IChartPlotLineColorResolver>(chartThresholdTemplate.ResolverKey);

                var enrichedPlotLineGenerationContext = new GenerationContextBuilder<ChartPlotLineGenerationContext>()
                    .WithEntityInstance(plotLineGenerationContext.Entity)
                    .WithAttributes(plotLineGenerationContext.Attributes)
                    .WithServiceProvider(plotLineGenerationContext.ServiceProvider)
                    .Build();

                enrichedPlotLineGenerationContext.SetLineColor(plotLineColorResolver.Resolve(chartThresholdTemplate, enrichedPlotLineGenerationContext, chartPlotLineIndexInCurrentContext, plotLineNextAvailableIndex));

                enrichedPlotLineGenerationContexts.Add(enrichedPlotLineGenerationContext);

                chartPlotLineIndexInCurrentContext++;
            }

            // One output per input, in input order; an empty input gives an empty list.
            return enrichedPlotLineGenerationContexts;
        }
    }
}
