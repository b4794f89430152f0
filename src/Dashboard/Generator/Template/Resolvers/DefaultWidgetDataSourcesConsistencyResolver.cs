using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

/// <summary>
/// Default widget data source consistency resolver
/// </summary>
/// <seealso cref="IWidgetDataSourcesConsistencyResolver" />
internal class DefaultWidgetDataSourcesConsistencyResolver : IWidgetDataSourcesConsistencyResolver
{
    /// <summary>
    /// Determines whether the specified widget context is consistent.
    /// </summary>
    /// <param name="context">Widget generation context.</param>
    /// <param name="template">Widget template.</param>
    /// <returns></returns>
    public bool IsConsistent(WidgetGenerationContext context, WidgetTemplateBase template)
    {
        // Every widget counts as consistent here, so the layout enrichers never skip a widget
        // through this resolver.
        return true;
    }
}
