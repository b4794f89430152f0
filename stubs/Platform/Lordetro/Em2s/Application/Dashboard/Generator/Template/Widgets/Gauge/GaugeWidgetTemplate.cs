// Stand-in for the missing platform: the gauge widget template and the context its data source is resolved in.
namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Gauge;

public class GaugeWidgetTemplate : WidgetTemplateBase
{
    public double Min { get; set; }

    public double Max { get; set; } = 100;

    public DataSourceReferenceTemplate DataSource { get; set; }
}

public class GaugeGenerationContext : WidgetDataSourceGenerationContextBase
{
}
