// Stand-in for the missing platform: Aspose.Cells subset used by the module, writing the plainest OpenDocument spreadsheet.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;

namespace Aspose.Cells;

internal static class OdsWriter
{
    private const string MimeType = "application/vnd.oasis.opendocument.spreadsheet";

    private static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
    private static readonly XNamespace StyleNs = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
    private static readonly XNamespace Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
    private static readonly XNamespace Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
    private static readonly XNamespace Fo = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
    private static readonly XNamespace Number = "urn:oasis:names:tc:opendocument:xmlns:datastyle:1.0";
    private static readonly XNamespace Manifest = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";

    public static void Write(Workbook workbook, Stream stream)
    {
        // Built in memory first, so the zip is the same whatever stream the caller gives.
        using var buffer = new MemoryStream();
        using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, leaveOpen: true))
        {
            // The mimetype entry comes first and is stored uncompressed.
            WriteEntry(zip, "mimetype", CompressionLevel.NoCompression, MimeType);
            WriteEntry(zip, "META-INF/manifest.xml", CompressionLevel.Optimal, CreateManifest().ToString(SaveOptions.DisableFormatting));
            WriteEntry(zip, "content.xml", CompressionLevel.Optimal, CreateContent(workbook).ToString(SaveOptions.DisableFormatting));
        }

        buffer.Position = 0;
        buffer.CopyTo(stream);
    }

    private static void WriteEntry(ZipArchive zip, string name, CompressionLevel level, string content)
    {
        using Stream entry = zip.CreateEntry(name, level).Open();
        byte[] bytes = name == "mimetype"
            ? Encoding.ASCII.GetBytes(content)
            : Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + content);
        entry.Write(bytes);
    }

    private static XElement CreateManifest() =>
        new(Manifest + "manifest",
            new XAttribute(XNamespace.Xmlns + "manifest", Manifest),
            new XAttribute(Manifest + "version", "1.2"),
            new XElement(Manifest + "file-entry",
                new XAttribute(Manifest + "full-path", "/"),
                new XAttribute(Manifest + "version", "1.2"),
                new XAttribute(Manifest + "media-type", MimeType)),
            new XElement(Manifest + "file-entry",
                new XAttribute(Manifest + "full-path", "content.xml"),
                new XAttribute(Manifest + "media-type", "text/xml")));

    private static XElement CreateContent(Workbook workbook)
    {
        // One automatic cell style per (data style, background colour) pair that the cells use.
        var cellStyles = new Dictionary<(string DataStyle, string Background), string>();
        var tables = new List<XElement>();
        for (int index = 0; index < workbook.Worksheets.Count; index++)
        {
            // Tables are named by position, Sheet1, Sheet2 and so on, whereas Aspose.Cells writes
            // each worksheet's own Name, which this stub's Worksheet does not have.
            tables.Add(CreateTable("Sheet" + (index + 1), workbook.Worksheets[index].Cells, workbook.Settings.CultureInfo, cellStyles));
        }

        var automaticStyles = new XElement(Office + "automatic-styles",
            // 2: "0.00".
            new XElement(Number + "number-style",
                new XAttribute(StyleNs + "name", "N2"),
                new XElement(Number + "number",
                    new XAttribute(Number + "decimal-places", "2"),
                    new XAttribute(Number + "min-integer-digits", "1"))),
            // 22: date and time to the minute, in the order of the reader's locale.
            new XElement(Number + "date-style",
                new XAttribute(StyleNs + "name", "N22"),
                new XAttribute(Number + "automatic-order", "true"),
                new XElement(Number + "month"),
                new XElement(Number + "text", "/"),
                new XElement(Number + "day"),
                new XElement(Number + "text", "/"),
                new XElement(Number + "year"),
                new XElement(Number + "text", " "),
                new XElement(Number + "hours"),
                new XElement(Number + "text", ":"),
                new XElement(Number + "minutes", new XAttribute(Number + "style", "long"))));
        foreach (((string dataStyle, string background), string name) in cellStyles)
        {
            automaticStyles.Add(new XElement(StyleNs + "style",
                new XAttribute(StyleNs + "name", name),
                new XAttribute(StyleNs + "family", "table-cell"),
                dataStyle == null ? null : new XAttribute(StyleNs + "data-style-name", dataStyle),
                background == null
                    ? null
                    : new XElement(StyleNs + "table-cell-properties", new XAttribute(Fo + "background-color", background))));
        }

        return new XElement(Office + "document-content",
            new XAttribute(XNamespace.Xmlns + "office", Office),
            new XAttribute(XNamespace.Xmlns + "style", StyleNs),
            new XAttribute(XNamespace.Xmlns + "text", Text),
            new XAttribute(XNamespace.Xmlns + "table", Table),
            new XAttribute(XNamespace.Xmlns + "fo", Fo),
            new XAttribute(XNamespace.Xmlns + "number", Number),
            new XAttribute(Office + "version", "1.2"),
            automaticStyles,
            new XElement(Office + "body", new XElement(Office + "spreadsheet", tables)));
    }

    private static XElement CreateTable(
        string name,
        Cells cells,
        CultureInfo culture,
        Dictionary<(string DataStyle, string Background), string> cellStyles)
    {
        // A table needs at least one column and one row, and a row at least one cell.
        int rowCount = Math.Max(cells.MaxRow + 1, 1);
        int columnCount = Math.Max(cells.MaxColumn + 1, 1);
        var table = new XElement(Table + "table",
            new XAttribute(Table + "name", name),
            new XElement(Table + "table-column", new XAttribute(Table + "number-columns-repeated", columnCount)));
        for (int row = 0; row < rowCount; row++)
        {
            var tableRow = new XElement(Table + "table-row");
            for (int column = 0; column < columnCount; column++)
            {
                tableRow.Add(CreateCell(cells.Find(row, column), culture, cellStyles));
            }

            table.Add(tableRow);
        }

        return table;
    }

    private static XElement CreateCell(
        Cell cell,
        CultureInfo culture,
        Dictionary<(string DataStyle, string Background), string> cellStyles)
    {
        var element = new XElement(Table + "table-cell");
        if (cell == null)
        {
            return element;
        }

        string dataStyle = null;
        switch (cell.Value)
        {
            case double number when double.IsFinite(number):
                element.Add(
                    new XAttribute(Office + "value-type", "float"),
                    new XAttribute(Office + "value", number.ToString("R", CultureInfo.InvariantCulture)));
                dataStyle = cell.CellStyle.Number == 2 ? "N2" : null;
                break;
            case DateTime dateTime:
                element.Add(
                    new XAttribute(Office + "value-type", "date"),
                    new XAttribute(Office + "date-value", dateTime.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)));
                dataStyle = cell.CellStyle.Number == 22 ? "N22" : null;
                break;
            case bool boolean:
                element.Add(
                    new XAttribute(Office + "value-type", "boolean"),
                    new XAttribute(Office + "boolean-value", boolean ? "true" : "false"));
                break;
            case null:
                break;
            // Text, and NaN or infinity (which readers do not take as numbers), are strings.
            default:
                element.Add(new XAttribute(Office + "value-type", "string"));
                break;
        }

        string background = cell.CellStyle.Fill is { } fill ? $"#{fill.R:x2}{fill.G:x2}{fill.B:x2}" : null;
        if (dataStyle != null || background != null)
        {
            if (!cellStyles.TryGetValue((dataStyle, background), out string styleName))
            {
                styleName = "ce" + (cellStyles.Count + 1);
                cellStyles[(dataStyle, background)] = styleName;
            }

            element.Add(new XAttribute(Table + "style-name", styleName));
        }

        if (cell.Value != null)
        {
            element.Add(cell.GetText(culture).Split('\n').Select(line => new XElement(Text + "p", line)));
        }

        return element;
    }
}
