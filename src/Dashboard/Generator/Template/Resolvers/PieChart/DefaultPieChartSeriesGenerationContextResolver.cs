/*
 * Builds pie chart series contexts in two steps. The repeatable context resolver first repeats the
 * widget context for the series template, then the enricher from the same services gives each copy
 * a colour.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.PieChart;

internal class DefaultPieChartSeriesGenerationContextResolver : IPieChartSeriesGenerationContextResolver
{
    public ICollection<PieChartSeriesGenerationContext> Resolve(
        PieChartSeriesTemplate pieChartSeriesTemplate,
        WidgetGenerationContext widgetGenerationContext,
        int pieChartSeriesNextAvailableIndex)
    {
        // The repeats are turned into a list first, so the enricher gets a fixed sequence; the
        // next available index is only passed on, where it offsets the default colours.
        var pieChartSeriesGenerationContexts = widgetGenerationContext
            .GetService<IRepeatableContextResolver>()
            .RepeatContext<PieChartSeriesGenerationContext>(
                pieChartSeriesTemplate,
                widgetGenerationContext)
            .ToList();

        var enricher = widgetGenerationContext.GetService<IPieChartSeriesGenerationContextEnricher>();

        return enricher.Enrich(pieChartSeriesTemplate, pieChartSeriesGenerationContexts, pieChartSeriesNextAvailableIndex);
    }
}
