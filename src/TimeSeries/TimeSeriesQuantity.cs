/*
 * Groups a quantity's storage unit, display settings, offered units and named byte values.
 */
using System;
using System.Collections.Generic;


namespace Lordetro.Em2s.Application.Web.API.TimeSeries;


/// <summary>
/// Record equality compares Units and ValueNames by reference, not by their contents.
/// </summary>
public record TimeSeriesQuantity(
    Guid Id,
    string Name,
    string Symbol,
    TimeSeriesUnit StorageUnit,
    TimeSeriesQuantityDisplayConfiguration DisplayConfiguration,
    IReadOnlyCollection<TimeSeriesUnit> Units,
    IReadOnlyCollection<TimeSeriesQuantityValueName> ValueNames
);
