using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Web.API.Audit.Auth;
using Lordetro.Em2s.Application.Web.API.DataExporter;
using Lordetro.Em2s.Identity.HttpClients;

namespace Lordetro.Em2s.Application.Web.API.Audit;

/// <summary>
/// The sign-in attempts that the identity server logged, as a list or an xlsx file.
/// </summary>
internal class AuthLogControllerService : IAuthLogControllerService
{
    private readonly IAuthLogClient authLogClient;
    private readonly IExcelFileGeneratorFactory excelFileGeneratorFactory;

    public AuthLogControllerService(IAuthLogClient authLogClient, IExcelFileGeneratorFactory excelFileGeneratorFactory)
    {
        this.authLogClient = authLogClient;
        this.excelFileGeneratorFactory = excelFileGeneratorFactory;
    }

    /// <summary>
    /// Only StartTime and EndTime of the query reach the identity server.
    /// </summary>
    public async Task<IReadOnlyCollection<AuthLogDto>> GetLogsAsync(AuthLogQueryDto query, CancellationToken cancellationToken = default)
    {
        var logs = await authLogClient.GetAuthLogsAsync(query.StartTime, query.EndTime, cancellationToken);
        return logs.Select(l => new AuthLogDto
        {
            Login = l.Login,
            ClientId = l.ClientId,
            TimeStamp = l.TimeStamp,
            Status = l.Succeeded ? ResourcesUI.AuthLogSuccessStatus : ResourcesUI.AuthLogFailureStatus
        }).ToList();
    }

    public async Task<FileStreamResult> ExportLogsAsExcelAsync(AuthLogQueryDto query, CancellationToken cancellationToken = default)
    {
        // Goes through GetLogsAsync so the export uses the same mapping as the list.
        var logs = await GetLogsAsync(query, cancellationToken);
        var stream = new MemoryStream();
        excelFileGeneratorFactory.Create<AuthLogDto>()
            .AddColumn(AuthLogRessources.Login, l => l.Login)
            .AddColumn(AuthLogRessources.ClientId, l => l.ClientId)
            .AddColumn(AuthLogRessources.TimeStamp, l => l.TimeStamp)
            .AddColumn(AuthLogRessources.Status, l => l.Status)
            .Generate(stream, logs);
        // Rewinds after writing; otherwise the download would start at the end and be empty.
        stream.Position = 0;
        return new FileStreamResult(stream, "application/octet-stream") { FileDownloadName = "AuthLog.xlsx" };
    }
}
