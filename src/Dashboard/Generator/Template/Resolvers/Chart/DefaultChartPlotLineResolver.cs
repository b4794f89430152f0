/*
 * Turns one plot line context into a chart threshold line on the given axis. The color is the
 * context's LineColor, and the label is the template label resolved against the context entity.
 * Width and converted dash style come straight from the template. The line's value comes from the
 * template's position, which is either a fixed number or a time series found through the widget
 * time series resolver registered under the template's resolver key.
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
    internal class DefaultChartPlotLineResolver : IChartPlotLineResolver
    {
        public ChartValuePlotLine[] Resolve(ChartThresholdTemplate chartThresholdTemplate, ChartPlotLineGenerationContext chartPlotLineGenerationContext, int axisIndex)
        {
            var templatedStringResolver = chartPlotLineGenerationContext.GetService<IDashboardTemplatedStringResolver>();
            var thresholdValue = GetThresholdValueFromTemplate(chartThresholdTemplate.Value, chartPlotLineGenerationContext, chartThresholdTemplate.ResolverKey);

            // Always exactly one line per call, wrapped in an array.
            return new ChartValuePlotLine[]
            {
                new()
                {
                    AxisIndex = axisIndex,
                    Color = chartPlotLineGenerationContext.LineColor,
                    Label = templatedStringResolver.Resolve(chartThresholdTemplate.Label, chartPlotLineGenerationContext.Entity),
                    LineWidth = chartThresholdTemplate.LineWidth,
                    DashStyle = chartThresholdTemplate.DashStyle.Convert(),
                    Value = thresholdValue,
                },
            };
        }

        /// <summary>
        /// A numeric position returns its value as is. A time series position returns a scalar time
        /// series data source holding the series id and the extend-last-value flag. The result is
        /// null when the resolver finds no series or the position is of neither type, so the line
        /// then has no value.
        /// </summary>
        private static object? GetThresholdValueFromTemplate(PlotLineBandPositionBase plotPosition, ChartPlotLineGenerationContext context, string resolverKey)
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
