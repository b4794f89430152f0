/*
 * Adds to the shared options a collection of series intervals, which is empty when the object is
 * created.
 */
using FendaVia.Em2s.Collections;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal sealed class TimeSeriesAdministrationTimeSeriesComputeOptions : TimeSeriesAdministrationOptionsBase
{
	private readonly NonNullItemCollection<TimeSeriesInterval> timeSeries;

	public TimeSeriesAdministrationTimeSeriesComputeOptions()
		: base()
	{
		timeSeries = [];
	}

	public NonNullItemCollection<TimeSeriesInterval> TimeSeries => timeSeries;
}
