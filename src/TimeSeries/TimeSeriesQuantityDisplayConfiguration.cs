/*
 * Pairs a display unit with how many decimal places to show.
 */
namespace Lordetro.Em2s.Application.Web.API.TimeSeries;


public record TimeSeriesQuantityDisplayConfiguration(
	TimeSeriesUnit DisplayUnit,
	int DecimalPlaces
);
