using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.Web.API.DataExporter;

namespace Lordetro.Em2s.Application.Web.API.Audit;

/// <summary>
/// The platform's audit log, plus its export as an xlsx file.
/// </summary>
internal class AuditLogControllerService : IAuditLogControllerService
{
    private readonly IAuditLogService auditLogService;
    private readonly IExcelFileGeneratorFactory excelFileGeneratorFactory;
    private readonly IEnumerable<AuditLogActionDefinition> definitions;

    public AuditLogControllerService(IAuditLogService auditLogService, IExcelFileGeneratorFactory excelFileGeneratorFactory, IEnumerable<AuditLogActionDefinition> definitions)
    {
        this.auditLogService = auditLogService;
        this.excelFileGeneratorFactory = excelFileGeneratorFactory;
        this.definitions = definitions;
    }

    public Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args) => auditLogService.LogForCurrentUserAsync(definition, args);

    public Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query) => auditLogService.GetLogsAsync(query);

    /// <summary>
    /// The whole query result is read and written into memory before anything is sent.
    /// </summary>
    public async Task<FileStreamResult> ExportLogsAsync(AuditLogQuery query)
    {
        var entries = await auditLogService.GetLogsAsync(query);
        // The stream is not disposed here; the returned FileStreamResult owns it.
        var stream = new MemoryStream();
        excelFileGeneratorFactory.Create<AuditLogEntry>()
            .AddColumn("Time", e => e.Time)
            .AddColumn("User", e => e.UserName)
            .AddColumn("Category", e => definitions.FirstOrDefault(d => d.Key == e.ActionKey)?.Category.Label.Value ?? e.CategoryKey)
            .AddColumn("Action", e => e.Action)
            .AddColumn("Details", e => string.Join(", ", e.Arguments))
            .Generate(stream, entries);
        // Rewinds after writing; without this the result would read from the end and send an empty
        // file.
        stream.Position = 0;
        return new FileStreamResult(stream, "application/octet-stream") { FileDownloadName = "AuditLog.xlsx" };
    }
}
