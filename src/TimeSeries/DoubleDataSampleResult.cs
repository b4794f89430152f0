/*
 * Response shape for a single sample together with its time series information. The parameterless
 * constructor leaves both properties null. FromInstant copies the instant's information and wraps
 * its raw sample in a DisplayFormatedDataSample.
 */
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public sealed class DoubleDataSampleResult
{
    public DoubleDataSampleResult()
    {
    }

    public DoubleDataSampleResult(TimeSeriesInformation timeSeriesInformation, DisplayFormatedDataSample<double> dataSample)
    {
        TimeSeriesInformation = timeSeriesInformation;
        Data = dataSample;
    }

    public TimeSeriesInformation TimeSeriesInformation { get; set; }
    public DisplayFormatedDataSample<double> Data { get; set; }

    public static DoubleDataSampleResult FromInstant(DoubleDataSampleInstant dataSampleInstant)
    {
        ValidationHelper.IsNotNull(dataSampleInstant, nameof(dataSampleInstant));

        return new DoubleDataSampleResult(dataSampleInstant.TimeSeriesInformation, new DisplayFormatedDataSample<double>(dataSampleInstant.Data));
    }
}
