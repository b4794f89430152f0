using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Application.Web.API.Audit;

internal class AuthLogControllerService : IAuthLogControllerService
{
    public Task<IReadOnlyCollection<AuthLogDto>> GetLogsAsync(AuthLogQueryDto query, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<FileStreamResult> ExportLogsAsExcelAsync(AuthLogQueryDto query, CancellationToken cancellationToken = default) => throw new NotImplementedException();
}
