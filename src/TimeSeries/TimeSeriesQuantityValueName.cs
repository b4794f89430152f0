/*
 * Associates a byte code with a readable name, and equal pairs compare equal as records.
 */
namespace Lordetro.Em2s.Application.Web.API.TimeSeries;


public record TimeSeriesQuantityValueName(
	byte Value,
	string Name
);
