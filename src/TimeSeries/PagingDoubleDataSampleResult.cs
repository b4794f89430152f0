/*
 * Holds one page of samples as rows, each a time with a Columns array of samples, alongside the
 * time series information. TotalElements is set on its own and is not derived from Rows.
 */
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public class PagingDoubleDataSampleResult
{
    public int TotalElements { get; set; }

    public TimeSeriesInformation[] TimeSeries { get; set; }

    public PagingDoubleDataSampleRow[] Rows { get; set; }
}

/// <summary>
/// Time and Columns can be set only through the constructor.
/// </summary>
public class PagingDoubleDataSampleRow(DateTime time, DisplayFormatedDataSample<double>[] columns)
{
    public DateTime Time { get; private set; } = time;

    public DisplayFormatedDataSample<double>[] Columns { get; private set; } = columns;
}
