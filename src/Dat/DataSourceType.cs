namespace Lordetro.Em2s.Application.Web.API.Dat;

/// <summary>
/// Identifies the origin of time series data.
/// </summary>
internal enum DataSourceType
{
    /// <summary>
    /// None stands for data that comes from neither acquisition nor computation.
    /// </summary>
    None,
    Acquisition,
    Computation
}
