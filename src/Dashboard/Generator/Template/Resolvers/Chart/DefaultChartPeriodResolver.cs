/*
 * Maps a chart widget template's period settings onto a new ChartPeriod. The period and forecast
 * types pass through ChartWidgetTemplateHelper.Convert, while the durations and the forecast-zone
 * flag are copied as they are.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPeriodResolver : IChartPeriodResolver
    {
        /// <summary>
        /// Resolves the specified chart widget template.
        /// </summary>
        /// <param name="chartWidgetTemplate">The chart widget template.</param>
        /// <param name="context">The chart widget template context.</param>
        /// <returns></returns>
        public ChartPeriod Resolve(ChartWidgetTemplate chartWidgetTemplate, WidgetGenerationContext context)
        {
            // The generation context is never read, so a given template always yields the same
            // period, whatever entity the widget is generated for.
            return new ChartPeriod 
            {
                PeriodType = ChartWidgetTemplateHelper.Convert(chartWidgetTemplate.PeriodType),
                PeriodDuration = chartWidgetTemplate.PeriodDuration,
                ForecastPeriodType = ChartWidgetTemplateHelper.Convert(chartWidgetTemplate.ForecastPeriodType),
                ForecastPeriodDuration = chartWidgetTemplate.ForecastPeriodDuration,
                ShowForecastZone = chartWidgetTemplate.ShowForecastZone
            };
        }
    }
}
