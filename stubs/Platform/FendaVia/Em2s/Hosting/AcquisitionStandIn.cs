// Stand-in for the missing platform: acquisition monitoring computed from the entity store.
using Aspose.Cells;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Monitoring.Acquisition;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

/// <summary>
/// One row per time series under the node (every series for an empty id): its last value is late when
/// it is older than the period of its connector (an hour for a series without one).
/// </summary>
public class AcquisitionService : IAcquisitionService
{
    private readonly EntityStore entityStore;
    private readonly ITimeService timeService;

    public AcquisitionService(EntityStore entityStore, ITimeService timeService)
    {
        this.entityStore = entityStore;
        this.timeService = timeService;
    }

    public async Task<IEnumerable<AcquisitionModel>> GetAcquisitionsAsync(AcquisitionCriteriaModel criteria, CancellationToken cancellationToken = default)
    {
        var now = timeService.GetCurrentUtcTime();
        var result = new List<AcquisitionModel>();
        foreach (var series in entityStore.GetAll<ScalarTimeSeries>().Where(s => criteria.HierarchyNodeId == Guid.Empty || s.AncestorsAndSelf().Any(e => e.Id == criteria.HierarchyNodeId)))
        {
            var connector = (series.Source as IDataConnectorTimeSeriesSource)?.DataConnector;
            var last = (await series.GetDataSamplesAsync(new IntervalTimeSeriesQuery(DateTime.MinValue, DateTime.MaxValue))).LastOrDefault(s => !s.IsMissing)?.Time;
            var delay = last == null ? AcquisitionDelayStatus.NoValue : now - last > (connector?.Period ?? TimeSpan.FromHours(1)) ? AcquisitionDelayStatus.Late : AcquisitionDelayStatus.OnTime;
            var status = delay switch { AcquisitionDelayStatus.OnTime => AcquisitionStatus.Ok, AcquisitionDelayStatus.Late => AcquisitionStatus.Late, _ => AcquisitionStatus.NoValue };
            result.Add(new AcquisitionModel
            {
                EntityId = series.Parent?.Id ?? series.Id,
                EntityName = series.Parent?.Name,
                EntityType = series.Parent?.GetType().Name,
                EntityTypeDisplayName = series.Parent?.GetType().Name,
                TimeSeriesName = series.Name,
                TimeSeriesFullName = series.GetPath(),
                ConnectorName = connector?.Name,
                TimeOfLastValue = last,
                DurationSinceLastValue = now - last,
                AcquisitionDelayStatus = delay,
                AcquisitionStatus = status,
                FormatedAcquisitionStatus = status.ToString(),
                Quantity = series.Quantity?.Name
            });
        }

        return result;
    }

    /// <summary>The rows that pass every filter list given (a null list lets all pass), one line each under a header line.</summary>
    public async Task<string> ExportAcquisitionsAsync(Stream stream, AcquisitionExportCriteriaModel criteria, CancellationToken cancellationToken = default)
    {
        var filters = criteria.Filters;
        var rows = (await GetAcquisitionsAsync(criteria, cancellationToken)).Where(a =>
            (filters?.StatusFilters == null || filters.StatusFilters.Any(f => f.FilterValue == a.AcquisitionStatus))
            && (filters?.DelayFilters == null || filters.DelayFilters.Any(f => f.FilterValue == a.AcquisitionDelayStatus))
            && (filters?.QuantityFilters == null || filters.QuantityFilters.Any(f => f.FilterValue == a.Quantity))
            && (filters?.TypeFilters == null || filters.TypeFilters.Any(f => f.FilterValue == a.EntityType))).ToList();
        var workbook = new Workbook();
        var cells = workbook.Worksheets[0].Cells;
        object[] header = ["Entity", "Type", "Time series", "Connector", "Quantity", "Status", "Delay", "Time of last value"];
        for (int row = 0; row <= rows.Count; row++)
        {
            var a = row == 0 ? null : rows[row - 1];
            object[] values = a == null ? header : [a.EntityName, a.EntityType, a.TimeSeriesFullName, a.ConnectorName, a.Quantity, a.FormatedAcquisitionStatus, a.AcquisitionDelayStatus,
                a.TimeOfLastValue is DateTime time ? TimeZoneInfo.ConvertTimeFromUtc(time, timeService.TimeZone) : null];
            for (int column = 0; column < values.Length; column++)
            {
                var cell = cells[row, column];
                cell.PutValue(values[column]);
                if (values[column] is DateTime)
                {
                    var style = cell.GetStyle();
                    style.Number = 22;
                    cell.SetStyle(style);
                }
            }
        }

        var csv = criteria.Format == AcquisitionExportFormat.Csv;
        workbook.Save(stream, csv ? SaveFormat.CSV : SaveFormat.Xlsx);
        return $"Acquisitions_{timeService.GetCurrentLocalTime():yyyyMMdd_HHmmss}.{(csv ? "csv" : "xlsx")}";
    }
}

internal static class AcquisitionStandInServiceCollectionExtensions
{
    public static IServiceCollection AddAcquisitionStandIn(this IServiceCollection services) => services.AddSingleton<IAcquisitionService, AcquisitionService>();
}
