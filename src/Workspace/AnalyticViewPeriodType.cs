namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// Identifies the type of a custom time interval
/// </summary>
public enum AnalyticViewPeriodType
{
    /// <summary>
    /// Static and Relative keep 0 and 1. Detailed kinds jump to 10 and 11, so the stored numbers
    /// must stay the same.
    /// </summary>
    Static,
    Relative,
    DetailedObserved = 10,
    DetailedForecast = 11
}
