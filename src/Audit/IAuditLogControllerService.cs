/*
 * Extends the audit log service contract with exporting the logs that match a query as a file.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Audit;

namespace Lordetro.Em2s.Application.Web.API.Audit;

public interface IAuditLogControllerService : IAuditLogService
{
    Task<FileStreamResult> ExportLogsAsync(AuditLogQuery query);
}
