// Stand-in for the missing platform: the contracts of the pie chart widget resolvers.
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.PieChart;

public interface IPieChartSeriesGenerationContextResolver
{
    ICollection<PieChartSeriesGenerationContext> Resolve(PieChartSeriesTemplate pieChartSeriesTemplate, WidgetGenerationContext widgetGenerationContext, int pieChartSeriesNextAvailableIndex);
}

public interface IPieChartSeriesColorResolver
{
    string Resolve(PieChartSeriesTemplate pieChartSeriesTemplate, GenerationContextBase generationContext, int seriesIndexInCurrentContext, int pieChartSeriesNextAvailableIndex);
}
