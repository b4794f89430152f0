// Stand-in for the missing platform: the pie chart widget templates and series generation contexts.
namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;

public class PieChartSeriesTemplate : RepeatableTemplateBase
{
    public string Name { get; set; }

    public List<string> Colors { get; set; } = [];

    public DataSourceReferenceTemplate DataSource { get; set; }
}

public class PieChartWidgetTemplate : WidgetTemplateBase
{
    public List<PieChartSeriesTemplate> Series { get; set; } = [];
}

public class PieChartSeriesGenerationContext : WidgetDataSourceGenerationContextBase
{
    public string SeriesColor { get; private set; }

    public void SetSeriesColor(string color) => SeriesColor = color;
}
