/*
 * Handles scalar time series data sources for editing. It reads raw, unaggregated samples and
 * marks them read-only unless the source shows stored values unchanged. It also resolves the
 * ScalarTimeSeries entity behind a source through the hierarchy.
 */
using FendaVia.Em2s.TimeSeries;
using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.TimeSeries
{
    public class ScalarTimeSeriesDataSourceDataEditHandler : ScalarDataSourceDataEditHandler<ScalarTimeSeriesDataSource>
    {
        private const double DoubleComparisonTolerance = 1E-8;

        private DataSourceContextFactory _dataSourceContextFactory;

        public ScalarTimeSeriesDataSourceDataEditHandler(DataSourceContextFactory dataSourceContextFactory)
        {
            _dataSourceContextFactory = dataSourceContextFactory;
        }

        protected override async Task<DoubleDataSamplesRange> GetDataAsync(ScalarTimeSeriesDataSource dataSource, IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default)
        {
            query.DoNotIgnoreDataSamples();

            // This changes the caller's data source so that raw samples are returned. As a result,
            // the aggregation condition in IsEditable always holds after this call.
            dataSource.Aggregation = AggregationFunction.None;
            var dataSamplesRange = await dataSource.GetDataAsync(context, query, cancellationToken);

            dataSamplesRange.TimeSeriesInformation.IsReadonly = !IsEditable(dataSource);

            return dataSamplesRange;
        }

        protected override Task<bool> IsEditableAsync(ScalarTimeSeriesDataSource dataSource, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(IsEditable(dataSource));
        }

        protected override Task<TimeSeriesBase<double>> GetTimeSeriesAsync(ScalarTimeSeriesDataSource dataSource, CancellationToken cancellationToken = default)
        {
            // This uses a fresh context from the factory's parameterless Create, since this method
            // is not given one.
            var context = _dataSourceContextFactory.Create();
            var node = dataSource.LocateInHierarchy(context)?.Node as FendaVia.Em2s.Hierarchies.EntityHierarchyNode;

            // Throws when the source cannot be located, when the node is not an
            // EntityHierarchyNode, or when its entity is not a ScalarTimeSeries.
            if (node == null || !(node.Entity is ScalarTimeSeries scalarTimeSeries))
            {
                throw new System.InvalidOperationException("The located hierarchy node does not represents an Scalar Time Series node.");
            }

            return Task.FromResult((TimeSeriesBase<double>)scalarTimeSeries);
        }

        private bool IsEditable(ScalarTimeSeriesDataSource dataSource)
        {
            // Editable only when the shown values equal the stored ones: model values, no
            // aggregation, a scale of 1 within 1E-8, an offset of 0 and no time shift. For
            // example, a scale of 1.000000005 still counts as 1.
            return dataSource.DataSamplesType == DataSamplesType.ModelValue &&
                   dataSource.Aggregation == AggregationFunction.None &&
                   System.Math.Abs(dataSource.DataScale - 1) < DoubleComparisonTolerance &&
                   dataSource.DataOffset == 0 &&
                   dataSource.TimeShift == System.TimeSpan.Zero;
        }
    }
}
