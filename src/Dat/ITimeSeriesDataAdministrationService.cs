using System;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Dat;

/// <summary>
/// Define a service to manage data from the time series data administration.
/// </summary>
public interface ITimeSeriesDataAdministrationService
{
    /// <summary>
    /// Delete time series data based on query given.
    /// </summary>
    /// <param name="query">Data types to delete.</param>
    /// <returns> Task</returns>
    Task<TimeSeriesDataAdministrationResult> DeleteTimeSeriesDataAsync(ActionQuery query);

    /// <summary>
    /// Get series with publisher nodes having its name matching nodeId.
    /// </summary>
    /// <param name="entityId">Entity id of equipment to search series on it.</param>
    /// <returns> array of time series data</returns>
    Task<DataAdminTimeSeriesInfo[]> GetTimeSeriesAsync(Guid entityId);

    /// <summary>
    /// Compute data from the given publisher-node and interval date.
    /// </summary>
    /// <param name="query">Data query to compute.</param>
    /// <returns> Task</returns>
    Task<TimeSeriesDataAdministrationResult> ComputeAsync(ActionQuery query);

    /// <summary>
    /// Acquire data from the given publisher-node and interval date.
    /// </summary>
    /// <param name="query">Acquisition type and timeseries to acquire.</param>
    /// <returns> Task</returns>
    Task<TimeSeriesDataAdministrationResult> AcquireAsync(ActionQuery query);

    /// <summary>
    /// Acquire and compute data from the given publisher-node and interval date.
    /// </summary>
    /// <param name="query">Data query to Acquire and compute data</param>
    /// <returns> Task</returns>
    Task<TimeSeriesDataAdministrationResult> AcquireAndComputeAsync(ActionQuery query);
}
