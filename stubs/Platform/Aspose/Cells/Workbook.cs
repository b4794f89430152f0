// Stand-in for the missing platform: Aspose.Cells subset used by the module, handing xlsx to ClosedXML.
using System.Globalization;

namespace Aspose.Cells;

public class Workbook
{
    public Workbook()
    {
        Worksheets = [new Worksheet()];
    }

    public IReadOnlyList<Worksheet> Worksheets { get; }

    public WorkbookSettings Settings { get; } = new();

    public void Save(Stream stream, SaveFormat saveFormat)
    {
        Save(stream, saveFormat, ",");
    }

    public void Save(Stream stream, TxtSaveOptions saveOptions)
    {
        Save(stream, saveOptions.SaveFormat, saveOptions.SeparatorString);
    }

    private void Save(Stream stream, SaveFormat saveFormat, string separator)
    {
        switch (saveFormat)
        {
            case SaveFormat.CSV:
                CsvWriter.Write(this, stream, string.IsNullOrEmpty(separator) ? "," : separator);
                break;
            case SaveFormat.Xlsx:
                XlsxWriter.Write(this, stream);
                break;
            case SaveFormat.Ods:
                OdsWriter.Write(this, stream);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(saveFormat), saveFormat, null);
        }
    }
}

public class WorkbookSettings
{
    // The culture used to turn numbers and dates into text (CSV, and the shown text of ODS cells).
    public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;
}
