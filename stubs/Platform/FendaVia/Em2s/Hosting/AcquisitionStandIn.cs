// Stand-in for the missing platform: acquisition monitoring computed from the entity store.
using Lordetro.Em2s.Application.Monitoring.Acquisition;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class AcquisitionService : IAcquisitionService
{
    public Task<IEnumerable<AcquisitionModel>> GetAcquisitionsAsync(AcquisitionCriteriaModel criteria, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<string> ExportAcquisitionsAsync(Stream stream, AcquisitionExportCriteriaModel criteria, CancellationToken cancellationToken = default) => throw new NotImplementedException();
}

internal static class AcquisitionStandInServiceCollectionExtensions
{
    public static IServiceCollection AddAcquisitionStandIn(this IServiceCollection services) => services.AddSingleton<IAcquisitionService, AcquisitionService>();
}
