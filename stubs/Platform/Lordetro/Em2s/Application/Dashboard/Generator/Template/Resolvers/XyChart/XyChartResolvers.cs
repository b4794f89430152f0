// Stand-in for the missing platform: the contracts of the XY chart widget resolvers.
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.XyChart;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.XyChart;

public interface IXyChartAxisGenerationContextResolver
{
    ICollection<XyChartAxisGenerationContext> Resolve(XyChartAxisTemplateBase xyAxisTemplate, WidgetGenerationContext widgetGenerationContext);
}

public interface IXyChartAxisColorResolver
{
    string Resolve(XyChartYAxisTemplate xyChartYAxisTemplate, GenerationContextBase generationContext, int axisNextAvailableIndex);
}
