/*
 * Converts acquisition monitoring request DTOs into query models, and acquisition models back into
 * response DTOs. The criteria conversions parse the hierarchy node id text into a Guid. The export
 * conversion also maps the optional filter set, whose four lists each map item by item into filter
 * items carrying only the filter value. Private FromDto overloads handle the nested filters and
 * are chosen by argument type, so each DTO item type needs its own overload.
 */
using System;
using System.Linq;
using Lordetro.Em2s.Application.Monitoring.Acquisition;

namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos;

public static class TranslationsExtensions
{
    public static AcquisitionCriteriaModel FromDto(this AcquisitionCriteriaDto criteria)
    {
        // The TryParse result is ignored, so null, empty or malformed text leaves hierarchyNodeId
        // at default(Guid) instead of throwing.
        Guid.TryParse(criteria.HierarchyNodeId, out var hierarchyNodeId);

        return new AcquisitionCriteriaModel { HierarchyNodeId = hierarchyNodeId };
    }

    public static AcquisitionExportCriteriaModel FromDto(this AcquisitionExportCriteriaDto criteria)
    {
        // Parsing behaves as in the criteria overload above: an unparsable id becomes
        // default(Guid) rather than an error.
        Guid.TryParse(criteria.HierarchyNodeId, out var hierarchyNodeId);

        return new AcquisitionExportCriteriaModel
        {
            HierarchyNodeId = hierarchyNodeId,
            Format = criteria.Format,
            Filters = criteria.Filters?.FromDto()
        };
    }

    /// <summary>
    /// Plain property copy with no conversion, so a new field on AcquisitionModel must be added
    /// here to reach the API.
    /// </summary>
    public static AcquisitionDto ToDto(this AcquisitionModel acquisition)
    {
        return new AcquisitionDto
        {
            EntityId = acquisition.EntityId,
            EntityName = acquisition.EntityName,
            EntityType = acquisition.EntityType,
            EntityTypeDisplayName = acquisition.EntityTypeDisplayName,
            TimeSeriesName = acquisition.TimeSeriesName,
            AcquisitionStatus = acquisition.AcquisitionStatus,
            FormatedAcquisitionStatus = acquisition.FormatedAcquisitionStatus,
            ConnectorName = acquisition.ConnectorName,
            AcquisitionDelayStatus = acquisition.AcquisitionDelayStatus,
            DurationSinceLastValue = acquisition.DurationSinceLastValue,
            TimeOfLastValue = acquisition.TimeOfLastValue,
            Quantity = acquisition.Quantity,
            TimeSeriesFullName = acquisition.TimeSeriesFullName,
            EquipmentBatteryLevel = acquisition.EquipmentBatteryLevel,
            EquipmentFailureStatus = acquisition.EquipmentFailureStatus,
            EquipmentFailure = acquisition.EquipmentFailure
        };
    }

    /// <summary>
    /// Each list is null-propagated: a missing list stays null, while an empty list becomes an
    /// empty List, so downstream code can tell the two apart.
    /// </summary>
    private static AcquisitionExportFilterModel FromDto(this AcquisitionExportFilterDto acquisitionExportFilterDto)
    {
        return new AcquisitionExportFilterModel
        {
            StatusFilters = acquisitionExportFilterDto.StatusFilters?
                .Select(filter => filter.FromDto())
                .ToList(),
            DelayFilters = acquisitionExportFilterDto.DelayFilters?
                .Select(filter => filter.FromDto())
                .ToList(),
            QuantityFilters = acquisitionExportFilterDto.QuantityFilters?
                .Select(filter => filter.FromDto())
                .ToList(),
            TypeFilters = acquisitionExportFilterDto.TypeFilters?
                .Select(filter => filter.FromDto())
                .ToList()
        };
    }

    /// <summary>
    /// Only FilterValue is copied; the delay, quantity and type converters below do the same for
    /// their own item types.
    /// </summary>
    private static AcquisitionStatusExportFilterItem FromDto(this AcquisitionStatusExportFilterItemDto exportFilterItemDto)
    {
        return new AcquisitionStatusExportFilterItem
        {
            FilterValue = exportFilterItemDto.FilterValue
        };
    }

    private static AcquisitionDelayExportFilterItem FromDto(this AcquisitionDelayExportFilterItemDto exportFilterItemDto)
    {
        return new AcquisitionDelayExportFilterItem
        {
            FilterValue = exportFilterItemDto.FilterValue
        };
    }

    private static AcquisitionQuantityExportFilterItem FromDto(this AcquisitionQuantityExportFilterItemDto exportFilterItemDto)
    {
        return new AcquisitionQuantityExportFilterItem
        {
            FilterValue = exportFilterItemDto.FilterValue
        };
    }

    /// <summary>
    /// The last of the four item converters, used for TypeFilters.
    /// </summary>
    private static AcquisitionTypeExportFilterItem FromDto(this AcquisitionTypeExportFilterItemDto exportFilterItemDto)
    {
        return new AcquisitionTypeExportFilterItem
        {
            FilterValue = exportFilterItemDto.FilterValue
        };
    }
}
