using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Input for saving manual data samples
/// </summary>
public class ManualDataEntrySaveAndRetrieveInput
{
    /// <summary>
    /// Retrieve query
    /// </summary>
    public DataQuery<DataSourceIntervalQuery, ScalarDataSource> RetrieveQuery { get; set; }

    /// <summary>
    /// Data to save
    /// </summary>
    public DataEditDataSamples<double?>[] Data { get; set; }
}
