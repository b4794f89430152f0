/*
 * Pairs a time series with the span it covers: an optional start and a required end. Both times
 * are checked at construction to be UTC and to have no milliseconds. The values are read-only
 * after that.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using System;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal sealed class TimeSeriesAcquisitionTimeSeriesInterval
{
	private readonly TimeSeriesBase timeSeries;
	private readonly DateTime? startTime;
	private readonly DateTime endTime;

	public TimeSeriesAcquisitionTimeSeriesInterval(TimeSeriesBase timeSeries, DateTime? startTime, DateTime endTime)
	{
		ValidationHelper.IsNotNull(timeSeries, nameof(timeSeries));
		ValidationHelper.IsUtcDateTime(startTime, nameof(startTime));
		ValidationHelper.HasNoMillisecond(startTime, nameof(startTime));
		ValidationHelper.IsUtcDateTime(endTime, nameof(endTime));
		ValidationHelper.HasNoMillisecond(endTime, nameof(endTime));
		
		this.timeSeries = timeSeries;
		this.startTime = startTime;
		this.endTime = endTime;
	}

	/// <summary>
	/// Casts the series' source to the data connector source type, so reading this throws if the
	/// source is of another type.
	/// </summary>
	public IDataConnectorTimeSeriesSource Source => (IDataConnectorTimeSeriesSource)timeSeries.Source;

	public TimeSeriesBase TimeSeries => timeSeries;

	public DateTime? StartTime => startTime;

	public DateTime EndTime => endTime;

	public override string ToString()
	{
		return StringHelper.FormatCurrentCulture("{0}: {1} => {2} (Id: {3}, Mnemonic: {4})", TimeSeries.Name, StringHelper.ToString(StartTime), EndTime, TimeSeries.Id, TimeSeries.Mnemonic);
	}
}
