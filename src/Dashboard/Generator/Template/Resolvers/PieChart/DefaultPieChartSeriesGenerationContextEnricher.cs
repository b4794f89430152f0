/*
 * Assigns colours to pie chart series contexts. Each input context is copied into a new one with
 * the same entity, attributes and service provider. The colour resolver registered under the
 * template's resolver key then colours that copy by its position in the sequence.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.PieChart;

internal class DefaultPieChartSeriesGenerationContextEnricher : IPieChartSeriesGenerationContextEnricher
{
    public ICollection<PieChartSeriesGenerationContext> Enrich(
        PieChartSeriesTemplate pieChartSeriesTemplate,
        IEnumerable<PieChartSeriesGenerationContext> pieChartSeriesGenerationContexts,
        int pieChartSeriesNextAvailableIndex)
    {
        var result = new List<PieChartSeriesGenerationContext>();
        // Counts positions within this call only, from 0; the next available index passes through
        // unchanged, and the colour resolver adds the two to get a palette offset.
        var index = 0;

        foreach (var context in pieChartSeriesGenerationContexts)
        {
            var colorResolver = context.ServiceProvider.ResolveDashboardTemplateResolver<IPieChartSeriesColorResolver>(pieChartSeriesTemplate.ResolverKey);
            var currentContext = new GenerationContextBuilder<PieChartSeriesGenerationContext>()
                .WithEntityInstance(context.Entity)
                .WithAttributes(context.Attributes)
                .WithServiceProvider(context.ServiceProvider)
                .Build();

            currentContext.SetSeriesColor(colorResolver.Resolve(pieChartSeriesTemplate, currentContext, index, pieChartSeriesNextAvailableIndex));

            result.Add(currentContext);

            index++;
        }

        return result;
    }
}
