namespace Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;

/// <summary>
/// The unit a time series is shown in, and how many decimals it is shown with.
/// </summary>
public class DisplayUnitInformation
{
    public static DisplayUnitInformation Empty { get; } = new();

    private DisplayUnitInformation()
    {
    }

    public DisplayUnitInformation(FendaVia.Em2s.Quantity quantity)
    {
        var unit = quantity.DisplayConfiguration?.DisplayUnit ?? quantity.Unit;
        QuantityName = quantity.Name;
        UnitName = unit?.Name;
        UnitSymbol = unit?.Symbol;
        DecimalPlaces = quantity.DisplayConfiguration?.DecimalPlaces;
    }

    public string QuantityName { get; }

    public string UnitName { get; }

    public string UnitSymbol { get; }

    public int? DecimalPlaces { get; }
}
