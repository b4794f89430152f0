// Stand-in for the missing platform: Aspose.Cells subset used by the module, writing the first sheet as CSV.
using System.Text;

namespace Aspose.Cells;

internal static class CsvWriter
{
    public static void Write(Workbook workbook, Stream stream, string separator)
    {
        Cells cells = workbook.Worksheets[0].Cells;
        int maxRow = cells.MaxRow;
        int maxColumn = cells.MaxColumn;
        using var writer = new StreamWriter(stream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: true), leaveOpen: true);
        for (int row = 0; row <= maxRow; row++)
        {
            for (int column = 0; column <= maxColumn; column++)
            {
                if (column > 0)
                {
                    writer.Write(separator);
                }

                string text = cells.Find(row, column)?.GetText(workbook.Settings.CultureInfo) ?? string.Empty;
                writer.Write(Quote(text, separator));
            }

            writer.Write("\r\n");
        }
    }

    private static string Quote(string text, string separator)
    {
        bool needsQuotes = text.Contains(separator) || text.Contains('"') || text.Contains('\r') || text.Contains('\n');
        return needsQuotes ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
    }
}
