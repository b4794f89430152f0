// Stand-in for the missing platform: the dashboard model (dashboards, pages and widgets).
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;
using Lordetro.Em2s.Application.Dashboard.Widgets.Chart;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Dashboard.Widgets;

/// <summary>A widget placed on the page grid; the generated kinds carry a "$type" discriminator, other widgets keep their fields as they came.</summary>
[JsonDerivedType(typeof(ChartWidget), "chart")]
[JsonDerivedType(typeof(PieChartWidget), "pie")]
[JsonDerivedType(typeof(XyChartWidget), "xy")]
[JsonDerivedType(typeof(GaugeWidget), "gauge")]
[JsonDerivedType(typeof(RichTextWidget), "richText")]
public class Widget
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public int Row { get; set; }

    public int Column { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}

public class WidgetSeries
{
    public string Name { get; set; }

    public string Color { get; set; }

    public ScalarTimeSeriesDataSource DataSource { get; set; }
}

public class ChartSeries : WidgetSeries
{
    public int AxisIndex { get; set; }
}

public class ChartWidget : Widget
{
    public ChartPeriod Period { get; set; }

    public List<ChartSeries> Series { get; set; } = [];

    public List<ChartValuePlotLine> PlotLines { get; set; } = [];

    public List<ChartValuePlotBand> PlotBands { get; set; } = [];
}

public class PieChartWidget : Widget
{
    public List<WidgetSeries> Series { get; set; } = [];
}

public class XyChartAxis
{
    public string Label { get; set; }

    public string Color { get; set; }

    public ScalarTimeSeriesDataSource DataSource { get; set; }
}

public class XyChartWidget : Widget
{
    public XyChartAxis XAxis { get; set; }

    public List<XyChartAxis> YAxes { get; set; } = [];
}

public class GaugeWidget : Widget
{
    public double Min { get; set; }

    public double Max { get; set; }

    public ScalarTimeSeriesDataSource DataSource { get; set; }
}

public class RichTextWidget : Widget
{
    public string Content { get; set; }
}

public class Page
{
    public string Name { get; set; }

    public List<Widget> Widgets { get; set; } = [];

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}

public class AquavizDashboardInfo : IAquavizDashboardInfo
{
    public Guid DashboardId { get; set; }

    public string Name { get; set; }

    public Guid HierarchyNodeId { get; set; }

    public bool IsReadOnly { get; set; }
}

public class AquavizDashboard : IAquavizDashboardInfo
{
    public Guid DashboardId { get; set; }

    public string Name { get; set; }

    public Guid HierarchyNodeId { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsLocked { get; set; }

    public string Error { get; set; }

    public Dictionary<string, string> Attributes { get; set; } = [];

    public IEnumerable<string> Tags { get; set; } = [];

    public List<Page> Pages { get; set; } = [];

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}

public class DashboardBuilder
{
    private Guid hierarchyNodeId;

    public static DashboardBuilder Dashboard => new();

    public DashboardBuilder WithHierarchyNodeId(Guid id)
    {
        hierarchyNodeId = id;
        return this;
    }

    public AquavizDashboard BuildError(string message) => new() { HierarchyNodeId = hierarchyNodeId, Error = message };
}
