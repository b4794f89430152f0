/*
 * Chooses a series color from the template's own list at the series index, otherwise from
 * DashboardAvailableColors.Defaults.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartSeriesColorResolver : IChartSeriesColorResolver
    {
        /// <summary>
        /// The fallback slot is (index in context + next available index) modulo the palette
        /// length, so colors wrap around. An index past the template's list, or a null entry in it,
        /// falls back the same way.
        /// </summary>
        public string Resolve(ChartSeriesTemplate seriesTemplate, GenerationContextBase generationContext, int seriesIndexInCurrentContext, int chartSeriesNextAvailableIndex)
        {
            if (seriesTemplate.Colors.Any())
            {
                return seriesTemplate.Colors.ElementAtOrDefault(seriesIndexInCurrentContext) ?? DashboardAvailableColors.Defaults[(seriesIndexInCurrentContext + chartSeriesNextAvailableIndex) % DashboardAvailableColors.Defaults.Length];
            }

            return DashboardAvailableColors.Defaults[(seriesIndexInCurrentContext + chartSeriesNextAvailableIndex) % DashboardAvailableColors.Defaults.Length];
        }
    }
}
