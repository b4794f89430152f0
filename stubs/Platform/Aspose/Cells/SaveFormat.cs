// Stand-in for the missing platform: Aspose.Cells subset used by the module, the formats a workbook saves to.
namespace Aspose.Cells;

public enum SaveFormat
{
    CSV,
    Xlsx,
    Ods,
}

public class TxtSaveOptions
{
    public TxtSaveOptions(SaveFormat saveFormat)
    {
        SaveFormat = saveFormat;
    }

    public string SeparatorString { get; set; } = ",";

    internal SaveFormat SaveFormat { get; }
}
