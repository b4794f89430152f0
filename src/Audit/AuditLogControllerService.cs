using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Audit;

namespace Lordetro.Em2s.Application.Web.API.Audit;

internal class AuditLogControllerService : IAuditLogControllerService
{
    public Task LogForCurrentUserAsync(AuditLogActionDefinition definition, params object[] args) => throw new NotImplementedException();

    public Task<IReadOnlyList<AuditLogEntry>> GetLogsAsync(AuditLogQuery query) => throw new NotImplementedException();

    public Task<FileStreamResult> ExportLogsAsync(AuditLogQuery query) => throw new NotImplementedException();
}
