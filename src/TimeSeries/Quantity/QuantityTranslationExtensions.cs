using static Lordetro.Em2s.Application.Web.API.TimeSeries.Quantity.QuantityTranslationExtensions;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries.Quantity;
using Entities = FendaVia.Em2s;

/// <summary>
/// Defines extensions methods for <see cref="Entities.Quantity"/> instances.
/// </summary>
internal static class QuantityTranslationExtensions
{
	/// <summary>
	/// Creates an instance of <see cref="TimeSeriesQuantity"/> based on the given <see cref="Entities.Quantity"/> instance.
	/// </summary>
	/// <param name="quantity">An instance of <see cref="Entities.Quantity"/>.</param>
	/// <param name="units">An array of instances of <see cref="Entities.Unit"/>.</param>
	/// <returns>An instance of <see cref="TimeSeriesQuantity"/>.</returns>
	public static TimeSeriesQuantity ToTimeSeriesQuantity(this Entities.Quantity quantity, params Entities.Unit[] units)
	{
		// A null quantity maps to null rather than throwing, so callers must handle a null result.
		if (quantity is not null)
		{
			return new TimeSeriesQuantity(
				quantity.Id,
				quantity.Name,
				quantity.Symbol,
				quantity.Unit.ToTimeSeriesUnit(),
				quantity.DisplayConfiguration.ToTimeSeriesQuantityDisplayConfiguration(),
				units?.Select(ToTimeSeriesUnit).ToArray() ?? Array.Empty<TimeSeriesUnit>(),
				quantity.ValueNames?.Select(ToTimeSeriesQuantityValueName).ToArray() ?? Array.Empty<TimeSeriesQuantityValueName>());
		}

		return null;
	}

	/// <summary>
	/// Returns an instance of <see cref="TimeSeriesQuantityDisplayConfiguration"/>
	/// based on specified instance of <see cref="Entities.QuantityDisplayConfiguration"/>.
	/// </summary>
	/// <param name="displayConfiguration">An instance of <see cref="Entities.QuantityDisplayConfiguration"/>.</param>
	/// <returns>An instance of <see cref="TimeSeriesQuantityDisplayConfiguration"/>.</returns>
	private static TimeSeriesQuantityDisplayConfiguration ToTimeSeriesQuantityDisplayConfiguration(this Entities.QuantityDisplayConfiguration displayConfiguration)
	{
		if (displayConfiguration is not null)
		{
			// The display unit is mapped through the same null-tolerant conversion, so a
			// configuration without a unit keeps its decimal places.
			return new TimeSeriesQuantityDisplayConfiguration(displayConfiguration.DisplayUnit.ToTimeSeriesUnit(), displayConfiguration.DecimalPlaces);
		}

		return null;
	}

	/// <summary>
	/// Returns an instance of <see cref="TimeSeriesQuantityValueName"/>
	/// based on specified instance of <see cref="Entities.ValueName"/>.
	/// </summary>
	/// <param name="valueName">An instance of <see cref="Entities.ValueName"/>.</param>
	/// <returns>An instance of <see cref="TimeSeriesQuantityValueName"/>.</returns>
	private static TimeSeriesQuantityValueName ToTimeSeriesQuantityValueName(this Entities.ValueName valueName)
	{
		if (valueName is not null)
		{
			return new TimeSeriesQuantityValueName(valueName.Value, valueName.Name);
		}

		return null;
	}

	/// <summary>
	/// Returns an instance of <see cref="TimeSeriesUnit"/>
	/// based on specified instance of <see cref="Entities.Unit"/>.
	/// </summary>
	/// <param name="unit">An instance of <see cref="Entities.Unit"/>.</param>
	/// <returns>An instance of <see cref="TimeSeriesUnit"/>.</returns>
	private static TimeSeriesUnit ToTimeSeriesUnit(this Entities.Unit unit)
	{
		if (unit is not null)
		{
			// Offset, scale and default-unit flag are copied as they are; no conversion is applied
			// here.
			return new TimeSeriesUnit(unit.Id, unit.Name, unit.Symbol, unit.Offset, unit.Scale, unit.DefaultUnit);
		}

		return null;
	}
}
