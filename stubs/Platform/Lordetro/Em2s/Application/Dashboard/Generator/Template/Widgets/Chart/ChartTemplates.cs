// Stand-in for the missing platform: the chart widget templates, their generation contexts and the chart period.
using Lordetro.Em2s.Application.Dashboard.Widgets.Chart;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

public enum ChartPeriodTemplateType
{
    Day,
    Week,
    Month,
    Year
}

public enum ChartPeriodType
{
    Day,
    Week,
    Month,
    Year
}

public enum DashStyleTemplate
{
    Solid,
    Dash,
    Dot,
    DashDot
}

public static class ChartWidgetTemplateHelper
{
    public static ChartPeriodType Convert(ChartPeriodTemplateType type) => (ChartPeriodType)(int)type;

    public static ChartDashStyle Convert(this DashStyleTemplate style) => (ChartDashStyle)(int)style;
}

public class ChartPeriod
{
    public ChartPeriodType PeriodType { get; set; }

    public int PeriodDuration { get; set; }

    public ChartPeriodType ForecastPeriodType { get; set; }

    public int ForecastPeriodDuration { get; set; }

    public bool ShowForecastZone { get; set; }
}

public class ChartSeriesTemplate : RepeatableTemplateBase
{
    public string Name { get; set; }

    public List<string> Colors { get; set; } = [];

    public DataSourceReferenceTemplate DataSource { get; set; }
}

public abstract class PlotLineBandPositionBase
{
}

public class PlotLineBandNumericPosition : PlotLineBandPositionBase
{
    public double Value { get; set; }
}

public class PlotLineBandTimeSeriesPosition : PlotLineBandPositionBase
{
    public DataSourceReferenceTemplate DataSource { get; set; }
}

public class ChartThresholdTemplate : RepeatableTemplateBase
{
    public List<string> Colors { get; set; } = [];

    public string Label { get; set; }

    public int LineWidth { get; set; } = 1;

    public DashStyleTemplate DashStyle { get; set; }

    public PlotLineBandPositionBase Value { get; set; }
}

public class ChartZoneTemplate : RepeatableTemplateBase
{
    public List<string> Colors { get; set; } = [];

    public string Label { get; set; }

    public PlotLineBandPositionBase Min { get; set; }

    public PlotLineBandPositionBase Max { get; set; }
}

public class ChartGroupTemplate : RepeatableTemplateBase
{
    public List<ChartSeriesTemplate> Series { get; set; } = [];

    public List<ChartThresholdTemplate> Thresholds { get; set; } = [];

    public List<ChartZoneTemplate> Zones { get; set; } = [];
}

public class ChartWidgetTemplate : WidgetTemplateBase
{
    public ChartPeriodTemplateType PeriodType { get; set; }

    public int PeriodDuration { get; set; } = 1;

    public ChartPeriodTemplateType ForecastPeriodType { get; set; }

    public int ForecastPeriodDuration { get; set; }

    public bool ShowForecastZone { get; set; }

    public List<ChartGroupTemplate> Groups { get; set; } = [];
}

public class ChartGroupGenerationContext : GenerationContextBase
{
}

public class ChartSeriesGenerationContext : WidgetDataSourceGenerationContextBase
{
    public string SeriesColor { get; private set; }

    public void SetSeriesColor(string color) => SeriesColor = color;
}

public class ChartPlotLineGenerationContext : WidgetDataSourceGenerationContextBase
{
    public string LineColor { get; private set; }

    public void SetLineColor(string color) => LineColor = color;
}

public class ChartPlotBandGenerationContext : WidgetDataSourceGenerationContextBase
{
    public string ZoneColor { get; private set; }

    public void SetZoneColor(string color) => ZoneColor = color;
}
