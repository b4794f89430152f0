namespace Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries.DataEdit;

/// <summary>
/// The namespace of the data edition contracts.
/// </summary>
internal static class DataEditNamespace
{
}
