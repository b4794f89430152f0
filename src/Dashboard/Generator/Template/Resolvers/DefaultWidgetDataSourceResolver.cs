/*
 * Turns a data source reference into a scalar widget data source. The time series resolver
 * registered under the reference's resolver key finds the series, which is wrapped in a
 * ScalarTimeSeriesDataSource keyed by the series id.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers
{
    internal class DefaultWidgetDataSourceResolver : IWidgetDataSourceResolver
    {
        public WidgetScalarDataSource Resolve(WidgetDataSourceGenerationContextBase context, DataSourceReferenceTemplate dataSourceReferenceTemplate)
        {
            var timeSeries = context.ServiceProvider.ResolveDashboardTemplateResolver<IWidgetTimeSeriesResolver>(dataSourceReferenceTemplate.ResolverKey).Resolve(context, dataSourceReferenceTemplate);

            // When no series is found, the method returns null instead of throwing, so callers
            // must handle a missing data source.
            if (timeSeries is not null)
            {
                return new WidgetScalarDataSource
                {
                    DataSource = new ScalarTimeSeriesDataSource(timeSeries.Id)
                    {
                        ExtendLastValue = dataSourceReferenceTemplate.ExtendLatestKnowDataSample
                    },
                    TimeSeries = timeSeries
                };
            }

            return null;
        }
    }
}
