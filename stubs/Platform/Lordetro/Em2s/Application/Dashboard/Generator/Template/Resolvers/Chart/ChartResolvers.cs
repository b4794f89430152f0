// Stand-in for the missing platform: the contracts of the chart widget resolvers.
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;
using Lordetro.Em2s.Application.Dashboard.Widgets.Chart;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;

public interface IChartGroupsGenerationContextResolver
{
    ICollection<ChartGroupGenerationContext> Resolve(ChartGroupTemplate chartGroupTemplate, WidgetGenerationContext widgetGenerationContext);
}

public interface IChartPeriodResolver
{
    ChartPeriod Resolve(ChartWidgetTemplate chartWidgetTemplate, WidgetGenerationContext context);
}

public interface IChartSeriesGenerationContextResolver
{
    ICollection<ChartSeriesGenerationContext> Resolve(ChartSeriesTemplate chartSeriesTemplate, ChartGroupGenerationContext chartGroupGenerationContext, int chartSeriesNextAvailableIndex);
}

public interface IChartPlotLinesGenerationContextResolver
{
    ICollection<ChartPlotLineGenerationContext> Resolve(ChartThresholdTemplate chartThresholdTemplate, ChartGroupGenerationContext chartGroupGenerationContext, int plotLineNextAvailableIndex);
}

public interface IChartPlotBandsGenerationContextResolver
{
    ICollection<ChartPlotBandGenerationContext> Resolve(ChartZoneTemplate chartZoneTemplate, ChartGroupGenerationContext chartGroupGenerationContext, int plotBandNextAvailableIndex);
}

public interface IChartPlotLineResolver
{
    ChartValuePlotLine[] Resolve(ChartThresholdTemplate chartThresholdTemplate, ChartPlotLineGenerationContext chartPlotLineGenerationContext, int axisIndex);
}

public interface IChartPlotBandResolver
{
    ChartValuePlotBand[] Resolve(ChartZoneTemplate chartZoneTemplate, ChartPlotBandGenerationContext chartPlotBandGenerationContext, int axisIndex);
}

public interface IChartSeriesColorResolver
{
    string Resolve(ChartSeriesTemplate seriesTemplate, GenerationContextBase generationContext, int seriesIndexInCurrentContext, int chartSeriesNextAvailableIndex);
}

public interface IChartPlotLineColorResolver
{
    string Resolve(ChartThresholdTemplate chartThresholdTemplate, ChartPlotLineGenerationContext chartPlotLineGenerationContext, int chartPlotLineIndexInCurrentContext, int chartPlotLineNextAvailableIndex);
}

public interface IChartPlotBandColorResolver
{
    string Resolve(ChartZoneTemplate zoneTemplate, ChartPlotBandGenerationContext chartPlotBandGenerationContext, int chartPlotBandIndexInCurrentContext, int chartPlotBandNextAvailableIndex);
}
