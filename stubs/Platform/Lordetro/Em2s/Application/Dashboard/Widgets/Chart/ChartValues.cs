// Stand-in for the missing platform: plot lines and plot bands of chart widgets.
namespace Lordetro.Em2s.Application.Dashboard.Widgets.Chart;

public enum ChartDashStyle
{
    Solid,
    Dash,
    Dot,
    DashDot
}

public class ChartValuePlotLine
{
    public int AxisIndex { get; set; }

    public string Color { get; set; }

    public string Label { get; set; }

    public int LineWidth { get; set; }

    public ChartDashStyle DashStyle { get; set; }

    public object Value { get; set; }
}

public class ChartValuePlotBand
{
    public int AxisIndex { get; set; }

    public string Color { get; set; }

    public string BorderColor { get; set; }

    public string Label { get; set; }

    public object Start { get; set; }

    public object End { get; set; }
}
