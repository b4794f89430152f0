namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Identifies the file format of a data export.
/// </summary>
public enum ExportFormat
{
    /// <summary>
    /// Formats a data export can be written in.
    /// </summary>
    XLS,
    CSV,
    ODS
}
