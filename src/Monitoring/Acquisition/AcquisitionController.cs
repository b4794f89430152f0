/*
 * Exposes two POST endpoints for acquisitions, each converting its request DTO with FromDto and
 * passing it, with the request's cancellation token, to the injected service. Query maps the
 * returned models to DTOs; export has the service write into an in-memory stream, then returns
 * that stream as a download named by the service.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Monitoring.Acquisition;
using Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos;

namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition;

[ApiController]
[Route("api/em2s.platform/[controller]")]
[ApiExplorerSettings(GroupName = ApiGroupNames.AcquisitionV1)]
[Grant("AcquisitionAccess")]
public class AcquisitionController : ControllerBase
{
    private IAcquisitionService _acquisitionService;

    public AcquisitionController(IAcquisitionService acquisitionService)
    {
        _acquisitionService = acquisitionService;
    }

    [HttpPost("query")]
    public async Task<AcquisitionResponseDto> GetAcquisitionsAsync([FromBody] AcquisitionCriteriaDto criteria, CancellationToken cancellationToken)
    {
        var res = await _acquisitionService.GetAcquisitionsAsync(criteria.FromDto(), cancellationToken);

        // A null result from the service gives a response whose Acquisitions is null, not an empty
        // array.
        return new AcquisitionResponseDto()
        {
             Acquisitions = res?.Select(c => c.ToDto()).ToArray()
        };
    }

    [HttpPost("export")]
    public async Task<FileStreamResult> ExportAsync([FromBody] AcquisitionExportCriteriaDto criteria, CancellationToken cancellationToken)
    {
        var ms = new MemoryStream();
        string filename = await _acquisitionService.ExportAcquisitionsAsync(ms, criteria.FromDto(),cancellationToken);
        // Rewinds after writing so the returned file is read from its first byte rather than from
        // the end.
        ms.Position = 0;
        return File(ms, "application/octet-stream", filename);
    }
}
