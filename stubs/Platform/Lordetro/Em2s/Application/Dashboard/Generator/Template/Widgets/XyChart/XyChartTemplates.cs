// Stand-in for the missing platform: the XY chart widget templates and axis generation contexts.
namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.XyChart;

public class XyChartAxisVisualOptionsTemplate
{
    public List<string> Colors { get; set; }
}

public abstract class XyChartAxisTemplateBase : RepeatableTemplateBase
{
    public string Label { get; set; }

    public DataSourceReferenceTemplate DataSource { get; set; }
}

public class XyChartXAxisTemplate : XyChartAxisTemplateBase
{
}

public class XyChartYAxisTemplate : XyChartAxisTemplateBase
{
    public XyChartAxisVisualOptionsTemplate VisualOptions { get; set; }
}

public class XyChartWidgetTemplate : WidgetTemplateBase
{
    public XyChartXAxisTemplate XAxis { get; set; }

    public List<XyChartYAxisTemplate> YAxes { get; set; } = [];
}

public class XyChartAxisGenerationContext : WidgetDataSourceGenerationContextBase
{
}
