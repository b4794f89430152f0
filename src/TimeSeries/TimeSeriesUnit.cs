using System;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Time series unit details
/// </summary>
public record TimeSeriesUnit(Guid Id, string Name, string Symbol, double Offset, double Scale, bool IsDefault);
