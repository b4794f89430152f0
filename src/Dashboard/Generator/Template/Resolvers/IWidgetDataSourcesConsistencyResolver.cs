/*
 * Declares a check of whether a widget generation context's data sources are consistent with a
 * widget template.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

internal interface IWidgetDataSourcesConsistencyResolver
{
    bool IsConsistent(WidgetGenerationContext context, WidgetTemplateBase template);
}
