/*
 * Turns one plot band context into a chart plot band on the given axis. The band color and border
 * color both use the context's ZoneColor, and the label is the template label resolved against the
 * context entity. Start and end come from the template's Min and Max positions. Each position is
 * either a fixed number or a time series found through the widget time series resolver registered
 * under the template's resolver key.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Widgets.Chart;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotBandResolver : IChartPlotBandResolver
    {
        public ChartValuePlotBand[] Resolve(ChartZoneTemplate chartZoneTemplate, ChartPlotBandGenerationContext chartPlotBandGenerationContext, int axisIndex)
        {
            var templatedStringResolver = chartPlotBandGenerationContext.GetService<IDashboardTemplatedStringResolver>();
            var minValue = GetZoneValueFromTemplate(chartZoneTemplate.Min, chartPlotBandGenerationContext, chartZoneTemplate.ResolverKey);
            var maxValue = GetZoneValueFromTemplate(chartZoneTemplate.Max, chartPlotBandGenerationContext, chartZoneTemplate.ResolverKey);

            // Always exactly one band per call, wrapped in an array.
            return new ChartValuePlotBand[]
            {
                new()
                {
                    AxisIndex = axisIndex,
                    Color = chartPlotBandGenerationContext.ZoneColor,
                    Label = templatedStringResolver.Resolve(chartZoneTemplate.Label, chartPlotBandGenerationContext.Entity),
                    BorderColor = chartPlotBandGenerationContext.ZoneColor,
                    Start = minValue,
                    End = maxValue
                },
            };
        }

        /// <summary>
        /// A numeric position returns its value as is. A time series position returns a scalar time
        /// series data source carrying the series id and the extend-last-value flag. The result is
        /// null when the time series resolver finds nothing or the position is of neither type,
        /// which leaves that band edge empty.
        /// </summary>
        private static object? GetZoneValueFromTemplate(PlotLineBandPositionBase plotPosition, ChartPlotBandGenerationContext context, string resolverKey)
        {
            switch (plotPosition)
            {
                case PlotLineBandTimeSeriesPosition timeSeriesPosition:
                {
                    var timeSeries = context.ServiceProvider.ResolveDashboardTemplateResolver<IWidgetTimeSeriesResolver>(resolverKey).Resolve(context, timeSeriesPosition.DataSource);

                    if (timeSeries != null)
                    {
                        return new ScalarTimeSeriesDataSource(timeSeries.Id)
                        {
                            ExtendLastValue = timeSeriesPosition.DataSource.ExtendLatestKnowDataSample
                        };
                    }

                    break;
                }
                case PlotLineBandNumericPosition scalarTemplate:
                {
                    return scalarTemplate.Value;
                }
            }

            return null;
        }
    }
}
