// Stand-in for the missing platform: Aspose.Cells subset used by the module, a cell's number format and fill.
using System.Drawing;

namespace Aspose.Cells;

public class Style
{
    // A built-in number format id: 0 general, 2 "0.00", 22 date and time.
    public int Number { get; set; }

    public Color ForegroundColor { get; set; }

    public BackgroundType Pattern { get; set; }

    // The background colour of the cell, or null when it has none (no solid pattern, or a transparent colour).
    internal Color? Fill => Pattern == BackgroundType.Solid && ForegroundColor.A != 0 ? ForegroundColor : null;

    internal Style Copy() => (Style)MemberwiseClone();
}

public enum BackgroundType
{
    None,
    Solid,
}
