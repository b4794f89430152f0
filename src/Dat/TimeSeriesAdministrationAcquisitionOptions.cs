/*
 * Holds the series intervals to acquire, on top of the shared options. It adds flags for updating
 * the last acquisition time and for skipping the forecast horizon.
 */
using FendaVia.Em2s.Collections;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal sealed class TimeSeriesAdministrationAcquisitionOptions : TimeSeriesAdministrationOptionsBase
{
	private readonly NonNullItemCollection<TimeSeriesAcquisitionTimeSeriesInterval> timeSeries;

	public TimeSeriesAdministrationAcquisitionOptions()
		: base()
	{
		timeSeries = [];
		// This is on by default, while SkipForecastHorizon starts as false.
		UpdateLastAcquisitionTime = true;
	}

	public NonNullItemCollection<TimeSeriesAcquisitionTimeSeriesInterval> TimeSeries => timeSeries;

	public bool UpdateLastAcquisitionTime
	{
		get;
		set;
	}

	public bool SkipForecastHorizon
	{
		get;
		set;
	}
}
