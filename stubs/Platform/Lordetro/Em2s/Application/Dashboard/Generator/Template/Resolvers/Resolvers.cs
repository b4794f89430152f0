// Stand-in for the missing platform: the contracts of the resolvers that turn a dashboard template into contexts.
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;

public interface IDashboardResolver
{
    string GetDashboardName(DashboardTemplate dashboardTemplate, DashboardGenerationContext context);

    PageGenerationContext Resolve(DashboardTemplate template, DashboardGenerationContext context);
}

public interface IWidgetGroupResolver
{
    ICollection<WidgetGroupGenerationContext> Resolve(WidgetGroupTemplate template, PageGenerationContext context);
}

public interface IWidgetResolver
{
    ICollection<WidgetGenerationContext> Resolve(WidgetTemplateBase template, GenerationContextBase context);
}

public interface IWidgetDataSourceResolver
{
    WidgetScalarDataSource Resolve(WidgetDataSourceGenerationContextBase context, DataSourceReferenceTemplate dataSourceReferenceTemplate);
}

public interface IWidgetTimeSeriesResolver
{
    TimeSeriesBase Resolve(WidgetDataSourceGenerationContextBase context, DataSourceReferenceTemplate dataSourceReferenceTemplate);
}

public interface IRepeatContextLevelResolver
{
    IEnumerable<EntityBase> Resolve(GenerationContextBase context, RepeatableTemplateBase template);
}
