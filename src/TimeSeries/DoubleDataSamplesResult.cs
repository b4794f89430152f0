/*
 * Response shape for a range of samples together with its time series information. FromRange wraps
 * each sample of a range in a DisplayFormatedDataSample.
 */
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public sealed class DoubleDataSamplesResult
{
    public DoubleDataSamplesResult()
    {
    }

    public DoubleDataSamplesResult(TimeSeriesInformation timeSeriesInformation, IEnumerable<DisplayFormatedDataSample<double>> dataSamples)
    {
        TimeSeriesInformation = timeSeriesInformation;
        // A null sequence becomes an empty array, so Data is non-null after this constructor; the
        // parameterless one leaves it null.
        Data = dataSamples?.ToArray() ?? [];
    }

    public TimeSeriesInformation TimeSeriesInformation { get; set; }
    public DisplayFormatedDataSample<double>[] Data { get; set; }

    public static DoubleDataSamplesResult FromRange(DoubleDataSamplesRange dataSampleRange)
    {
        ValidationHelper.IsNotNull(dataSampleRange, nameof(dataSampleRange));

        return new DoubleDataSamplesResult(
            dataSampleRange.TimeSeriesInformation,
            dataSampleRange.Data?.Select(fds => new DisplayFormatedDataSample<double>(fds)));
    }
}
