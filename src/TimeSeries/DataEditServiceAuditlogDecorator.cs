/*
 * Wraps another IDataEditService: reads pass straight through, and saves are passed on and then
 * audited. LogActions runs only after the wrapped save returns, so a save that throws writes no
 * audit entry. It reads the submitted input rather than the returned result. In one pass it counts
 * user-entered samples and samples with a validated status, and collects the series ids for each.
 * It then writes up to two audit entries for the current user, each with a sample count, a
 * distinct series count, the save window and the joined ids.
 */
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Audit;
using Lordetro.Em2s.Application.Web.API.TimeSeries;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

internal class DataEditServiceAuditlogDecorator : IDataEditService
{
    private readonly IDataEditService dataEditServiceImplementation;
    private readonly IAuditLogService auditLogService;

    public DataEditServiceAuditlogDecorator(IDataEditService dataEditServiceImplementation, IAuditLogService auditLogService)
    {
        this.dataEditServiceImplementation = dataEditServiceImplementation;
        this.auditLogService = auditLogService;
    }

    public async Task<DataEditDataSamples<double>[]> GetScalarDataSamplesAsync(DataQuery<DataSourceIntervalQuery, ScalarDataSource> query)
    {
        // Reads are not audited and return the wrapped service's result unchanged.
        return await dataEditServiceImplementation.GetScalarDataSamplesAsync(query);
    }

    public async Task<IReadOnlyList<SavedDataSample<double>>> SaveScalarDataSamplesAsync(DateTime startTime, DateTime endTime, DataEditDataSamples<double?>[] data)
    {
        var result = await dataEditServiceImplementation.SaveScalarDataSamplesAsync(startTime, endTime, data);
        // Auditing happens after the save, so its entries describe data the wrapped save has
        // already accepted.
        await LogActions(startTime, endTime, data);
        return result;
    }

    private async Task LogActions(DateTime startTime, DateTime endTime, DataEditDataSamples<double?>[] data)
    {
        var manualSaveTimeSerieGuids = new List<Guid>();
        var validatedTimeSeriesGuids = new List<Guid>();
        int manualEnterSampleCount = 0;
        int validatedDataSampleCount = 0;
        // Entries whose Data is null contribute to neither tally.
        foreach (var entry in data.Where(d => d.Data != null))
        {
            var manualSamplesCount = entry.Data.Count(x => x.IsUserInput);
            if (manualSamplesCount > 0)
            {
                // The same series may be added twice if it appears in several entries; the log
                // counts and lists the distinct ids.
                manualSaveTimeSerieGuids.Add(entry.DataSource.TimeSeriesId);
                manualEnterSampleCount += manualSamplesCount;
            }

            // Only these three statuses count as validated; samples with any other status are
            // ignored here.
            var validatedSamples = entry.Data.Count(x => x.ValidityStatus == DataSampleValidityStatus.Validated || x.ValidityStatus == DataSampleValidityStatus.ValidPresumed || x.ValidityStatus == DataSampleValidityStatus.ValidConfirmed);
            if (validatedSamples > 0)
            {
                // Every entry contributes its count; a series is listed once.
                if (!validatedTimeSeriesGuids.Contains(entry.DataSource.TimeSeriesId))
                {
                    validatedTimeSeriesGuids.Add(entry.DataSource.TimeSeriesId);
                }

                validatedDataSampleCount += validatedSamples;
            }
        }

        if (manualSaveTimeSerieGuids.Any())
        {
            // Example: two entries for series S with 3 and 2 user-input samples give a count of 5,
            // one series, and the id list "S".
            await auditLogService.LogForCurrentUserAsync(TimeSeriesAuditLogDefinitions.ManualDataSampleEntered, manualEnterSampleCount, manualSaveTimeSerieGuids.Distinct().Count(), startTime, endTime, string.Join(", ", manualSaveTimeSerieGuids.Distinct()));
        }

        if (validatedTimeSeriesGuids.Any())
        {
            // This list already holds distinct ids, so Count needs no Distinct call.
            await auditLogService.LogForCurrentUserAsync(TimeSeriesAuditLogDefinitions.DataValidationAction, validatedDataSampleCount, validatedTimeSeriesGuids.Count, startTime, endTime, $"{string.Join(", ", validatedTimeSeriesGuids)}");
        }
    }
}
