/*
 * Builds an Xlsx workbook from a collection, with one column per registered header. The header
 * sits in the first row and each item takes a row below it. Dates are shifted to the web
 * application's time before writing. The factory hands out generators that share one time service.
 */
using Lordetro.Em2s.Application.Web.API.Settings;

namespace Lordetro.Em2s.Application.Web.API.DataExporter;

public class ExcelFileGenerator<T> {
    private readonly WebApplicationTimeService webApplicationTimeService;
    private readonly Dictionary<string, Func<T,object>> headersWithSelector;

    public ExcelFileGenerator(WebApplicationTimeService webApplicationTimeService) {
        this.webApplicationTimeService = webApplicationTimeService;
        headersWithSelector = new Dictionary<string, Func<T,object>>();
    }

    public ExcelFileGenerator<T> AddColumn(string header, Func<T,object> selector) {
        // TryAdd keeps the first selector when a header is added twice, and the later one is
        // ignored.
        headersWithSelector.TryAdd(header, selector);
        return this;
    }

    public void Generate(Stream stream,  IEnumerable<T> dataCollection) {
        var workbook = new Aspose.Cells.Workbook();
        int column = 0;
        foreach (var header in headersWithSelector.Keys) {
            int row = 0;
            SetCellValue(workbook.Worksheets[0], row++, column, header);
            // The collection is enumerated once per column, so a lazy sequence is evaluated again
            // for each header.
            foreach (object cellValue in dataCollection.Select(headersWithSelector[header])) {
                SetCellValue(workbook.Worksheets[0], row, column, cellValue);
                row++;
            }

            column++;
        }

        workbook.Save(stream, Aspose.Cells.SaveFormat.Xlsx);
    }

    private void SetCellValue(Aspose.Cells.Worksheet sheet, int row, int column, object value) {
        Aspose.Cells.Cell cell = sheet.Cells[row, column];
        Aspose.Cells.Style style = cell.GetStyle();
        if (value == null) {
            cell.PutValue(string.Empty);
        } else if (value is DateTime dateValue) {
            cell.PutValue(webApplicationTimeService.ConvertToWebApplicationTime(dateValue));
            // Applies built-in number format 22 to the converted date cell.
            style.Number = 22;
        } else {
            cell.PutValue(value);
        }

        cell.SetStyle(style);
    }
}

public class ExcelFileGeneratorFactory : IExcelFileGeneratorFactory {
    private readonly WebApplicationTimeService webApplicationTimeService;

    public ExcelFileGeneratorFactory(WebApplicationTimeService timeService) {
        webApplicationTimeService = timeService;
    }

    public ExcelFileGenerator<T> Create<T>() {
        return new ExcelFileGenerator<T>(webApplicationTimeService);
    }
}
