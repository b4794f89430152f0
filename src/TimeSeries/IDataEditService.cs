using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Reads and saves scalar samples for manual editing. Reading uses non-nullable doubles, while
/// saving takes double? values. Saving needs the start and end of the edited period.
/// </summary>
public interface IDataEditService
{
    /// <summary>
    /// Get scalar data samples to edit
    /// </summary>
    /// <param name="query">query to get data samples</param>
    /// <returns>editable data samples</returns>
    Task<DataEditDataSamples<double>[]> GetScalarDataSamplesAsync(DataQuery<DataSourceIntervalQuery, ScalarDataSource> query);

    /// <summary>
    /// Save edited scalar data samples
    /// </summary>
    /// <param name="startTime">period start</param>
    /// <param name="endTime">period end</param>
    /// <param name="data">edited data samples</param>
    /// <returns>saved data samples</returns>
    Task<IReadOnlyList<FendaVia.Em2s.TimeSeries.SavedDataSample<double>>> SaveScalarDataSamplesAsync(DateTime startTime, DateTime endTime, DataEditDataSamples<double?>[] data);
}
