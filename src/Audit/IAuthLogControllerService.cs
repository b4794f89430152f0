using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Application.Web.API.Audit;

/// <summary>
/// Service to get authentication logs.
/// </summary>
public interface IAuthLogControllerService
{
    /// <summary>
    /// Get authentications logs that match query.
    /// </summary>
    /// <param name="query">Authentication log query parameters</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>Authentications logs</returns>
    Task<IReadOnlyCollection<AuthLogDto>> GetLogsAsync(AuthLogQueryDto query, CancellationToken cancellationToken = default);


    /// <summary>
    /// Export authentications logs that match query as excel file.
    /// </summary>
    /// <param name="query">Authentication log query parameters</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>Excel File of authentications logs</returns>
    Task<FileStreamResult> ExportLogsAsExcelAsync(AuthLogQueryDto query, CancellationToken cancellationToken = default);
}
