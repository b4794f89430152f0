using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Extensions;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers
{
    /// <summary>
    /// Finds the time series on the widget's own entity via the property name given in the
    /// template's "TimeSeries" attribute.
    /// </summary>
    internal class DefaultWidgetTimeSeriesResolver : IWidgetTimeSeriesResolver
    {
        private const string TimeSeries = "TimeSeries";

        public TimeSeriesBase Resolve(WidgetDataSourceGenerationContextBase context, DataSourceReferenceTemplate dataSourceReferenceTemplate)
        {
            // This is the case where we did handle only time series attached to the same entity as the widgets.
            // For the dashboard of type WebPage time series resolution is done differently to be able to fetch time series
            // belonging to another entity than the context one.
            if (context.Entity == null)
                return null;

            var entityStore = context.GetService<IEntityStore>();
            var entity = context.Entity;

            var timeSeriesPropertyValue = string.Empty;
            try
            {
                // An empty value counts as missing, so both absent and blank attributes surface as
                // the same MissingTimeSeriesAttribute error.
                timeSeriesPropertyValue = dataSourceReferenceTemplate.Attributes.GetRequiredAttribute<string>(TimeSeries);
                if (string.IsNullOrEmpty(timeSeriesPropertyValue))
                    throw new ArgumentException("The attribute time series value is null or empty.");
            }
            catch (Exception e)
            {
                // Any failure, including the ArgumentException above, is wrapped so callers only
                // handle DashboardBuilderException.
                throw new DashboardBuilderException(DashboardResources.MissingTimeSeriesAttribute, e);
            }

            return entity?.GetTimeSeriesByPropertyName(entityStore, timeSeriesPropertyValue);
        }
    }
}
