// Stand-in for the missing platform: Aspose.Cells subset used by the module, one cell with its value and style.
using System.Globalization;

namespace Aspose.Cells;

public class Cell
{
    private Style style = new();

    // Null (blank), string, double, DateTime or bool.
    internal object Value { get; private set; }

    internal Style CellStyle => style;

    public void PutValue(object value)
    {
        Value = value switch
        {
            null => null,
            "" => null,
            string text => text,
            DateTime dateTime => dateTime,
            bool boolean => boolean,
            Enum => value.ToString(),
            IConvertible number when number.GetTypeCode() is >= TypeCode.SByte and <= TypeCode.Decimal
                => number.ToDouble(CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };
    }

    public Style GetStyle() => style.Copy();

    public void SetStyle(Style style) => this.style = style.Copy();

    // The text a spreadsheet would show, for the number formats the module uses (2 = "0.00", 22 = date and time).
    internal string GetText(CultureInfo culture) => Value switch
    {
        double number when style.Number == 2 => number.ToString("0.00", culture),
        DateTime dateTime when style.Number == 22 => dateTime.ToString("g", culture),
        null => string.Empty,
        _ => Convert.ToString(Value, culture),
    };
}
