namespace Lordetro.Em2s.Application.Web.API.Dat;

/// <summary>
/// Identifies the action to run on time series data.
/// </summary>
internal enum ActionType
{
    /// <summary>
    /// Actions that map to the time series administration service operations.
    /// </summary>
    Acquire,
    Compute,
    AcquireAndCompute,
    Delete
}
