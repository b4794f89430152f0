/*
 * Picks a pie chart series colour: the template's own colour at the series position when there is
 * one, otherwise an entry from the shared default palette chosen by a wrapping index.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.PieChart
{
    internal class DefaultPieChartSeriesColorResolver : IPieChartSeriesColorResolver
    {
        public string Resolve(
            PieChartSeriesTemplate pieChartSeriesTemplate,
            GenerationContextBase generationContext, 
            int seriesIndexInCurrentContext,
            int pieChartSeriesNextAvailableIndex)
        {
            if (pieChartSeriesTemplate.Colors.Any())
            {
                // Fallback example: series index 2 with next available index 5 uses Defaults[7 %
                // Length]; the modulus keeps any sum inside the palette.
                return pieChartSeriesTemplate.Colors.ElementAtOrDefault(seriesIndexInCurrentContext) 
                       ?? DashboardAvailableColors.Defaults[(seriesIndexInCurrentContext + pieChartSeriesNextAvailableIndex) % DashboardAvailableColors.Defaults.Length];
            }

            return DashboardAvailableColors.Defaults[(seriesIndexInCurrentContext + pieChartSeriesNextAvailableIndex) % DashboardAvailableColors.Defaults.Length];
        }
    }
}
