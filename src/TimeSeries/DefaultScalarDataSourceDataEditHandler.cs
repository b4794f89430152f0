/*
 * Fallback handler that treats every scalar data source as not editable. GetDataAsync reads the
 * data straight from the source and flags it as read-only. The time series and data container
 * lookups return null, and IsEditableAsync returns false.
 */
using Lordetro.Em2s.Application.TimeSeries;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public class DefaultScalarDataSourceDataEditHandler : IScalarDataSourceDataEditHandler
{
    public async Task<DoubleDataSamplesRange> GetDataAsync(ScalarDataSource dataSource, IDataSourceContext context, DataSourceIntervalQuery query, CancellationToken cancellationToken = default)
    {
        var dataSamplesRange = await dataSource.GetDataAsync(context, query, cancellationToken);
        // The read-only flag matches the false from IsEditableAsync.
        dataSamplesRange.TimeSeriesInformation.IsReadonly = true;
        return dataSamplesRange;
    }

    public Task<TimeSeriesBase<double>> GetTimeSeriesAsync(ScalarDataSource dataSource, CancellationToken cancellationToken = default)
    {
        // Callers get a null result rather than an exception and must check for it.
        return Task.FromResult<TimeSeriesBase<double>>(null);
    }

    public Task<bool> IsEditableAsync(ScalarDataSource dataSource, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(false);
    }

    public Task<TimeSeriesDataContainer> GetTimeSeriesDataContainer(ScalarDataSource dataSource, CancellationToken cancellationToken = default)
    {
        return Task.FromResult<TimeSeriesDataContainer>(null);
    }
}
