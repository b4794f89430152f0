using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Reads scalar time series samples. There are several ways to read them. Interval reads return the
/// raw samples of each source. Instant reads return one sample per source. Synchronized reads line
/// up every result on the same timestamps and are paged by startRow and count: for example,
/// startRow 100 with count 50 returns the rows from 100 to 149. Exports write a file in the chosen
/// format, and invalid samples are included only when showInvalid is set. Only the interval read
/// takes a cancellation token.
/// </summary>
public interface ITimeSeriesService
{
    /// <summary>
    /// Get scalar data samples
    /// </summary>
    /// <param name="query">query to get data samples</param>
    /// <returns>DataSamplesResponse containing data from data source</returns>
    Task<DoubleDataSamplesResult[]> GetScalarDoubleDataSamplesAsync(DataQuery<DataSourceIntervalQuery, ScalarDataSource> query, CancellationToken cancellationToken);

    /// <summary>
    /// Get scalar data sample at a given instant
    /// </summary>
    /// <param name="query">query to get data samples</param>
    /// <returns>DataSamplesResponse containing data from data source</returns>
    Task<DoubleDataSampleResult[]> GetScalarDoubleDataSampleAsync(DataQuery<DataSourceInstantQuery, ScalarDataSource> query);

    /// <summary>
    /// Get data samples, synchronized so that all results share the same timestamps
    /// </summary>
    /// <param name="query">query to get data samples</param>
    /// <param name="count">number of samples to retrieve</param>
    /// <param name="startRow">offset</param>
    /// <returns>DataSamplesResponse containing data from data source</returns>
    Task<PagingDoubleDataSampleResult> GetSynchronizedScalarDoubleDataSamplesAsync(DataQuery<DataSourceIntervalQuery, ScalarDataSource> query, int startRow, int count);
    
    /// <summary>
    /// Download data samples from a query
    /// </summary>
    /// <param name="query">query to get data samples</param>
    /// <param name="fileName">name of the target file</param>
    /// <param name="fileType">target file format</param>
    /// <param name="showInvalid">flag to display invalid data</param>
    /// <returns>A file with the samples</returns>
    Task<FileStreamResult> DownloadScalarDoubleDataSamplesAsync(DataQuery<DataSourceIntervalQuery, ScalarDataSource> query, string fileName, ExportFormat fileType, bool showInvalid);

    /// <summary>
    /// Get data sources not under a particular hierarchy node
    /// </summary>
    /// <param name="sources">data sources to be filtered </param>
    /// <param name="hierarchyName">the name of the hierarchy</param>
    /// <param name="nodeId">the hierarchy node ID</param>
    /// <returns>data sources not under hierarchy node</returns>
    Task<DataSource[]> GetDataSourcesNotUnderHierarchyNodeAsync(DataSource[] sources, string hierarchyName, Guid nodeId);
}
