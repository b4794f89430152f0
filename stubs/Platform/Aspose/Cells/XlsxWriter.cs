// Stand-in for the missing platform: Aspose.Cells subset used by the module, handing xlsx to ClosedXML.
using ClosedXML.Excel;

namespace Aspose.Cells;

internal static class XlsxWriter
{
    public static void Write(Workbook workbook, Stream stream)
    {
        using var book = new XLWorkbook();
        for (int index = 0; index < workbook.Worksheets.Count; index++)
        {
            // Sheets are named by position, Sheet1, Sheet2 and so on, whereas Aspose.Cells saves
            // each worksheet's own Name, which this stub's Worksheet lacks.
            IXLWorksheet sheet = book.Worksheets.Add("Sheet" + (index + 1));
            foreach ((int row, int column, Cell cell) in workbook.Worksheets[index].Cells.All)
            {
                IXLCell target = sheet.Cell(row + 1, column + 1);
                switch (cell.Value)
                {
                    case double number when !double.IsFinite(number):
                        // A spreadsheet has no NaN or infinity: it shows #NUM!.
                        target.Value = XLError.NumberInvalid;
                        break;
                    case double number:
                        target.Value = number;
                        break;
                    case DateTime dateTime:
                        target.Value = dateTime;
                        break;
                    case bool boolean:
                        target.Value = boolean;
                        break;
                    case string text:
                        target.Value = text;
                        break;
                }

                Style style = cell.CellStyle;
                if (style.Number != 0)
                {
                    target.Style.NumberFormat.NumberFormatId = style.Number;
                }

                if (style.Fill is { } fill)
                {
                    target.Style.Fill.PatternType = XLFillPatternValues.Solid;
                    target.Style.Fill.BackgroundColor = XLColor.FromArgb(fill.A, fill.R, fill.G, fill.B);
                }
            }
        }

        book.SaveAs(stream);
    }
}
