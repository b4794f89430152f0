/*
 * Creates an Excel file generator typed to the rows it will write.
 */
namespace Lordetro.Em2s.Application.Web.API.DataExporter;

public interface IExcelFileGeneratorFactory
{
    ExcelFileGenerator<T> Create<T>();
}
