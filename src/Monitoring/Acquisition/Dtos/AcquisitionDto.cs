using Lordetro.Em2s.Application.Monitoring.Acquisition;
using System;

namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos;

/// <summary>
/// DTO class for acquisition
/// </summary>
public class AcquisitionDto
{
    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EntityId" />
    /// </summary>
    public Guid EntityId { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EntityName" />
    /// </summary>
    public string EntityName { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EntityType" />
    /// </summary>
    public string EntityType { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EntityTypeDisplayName" />
    /// </summary>
    public string EntityTypeDisplayName { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.TimeSeriesName" />
    /// </summary>
    public string TimeSeriesName { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.FormatedAcquisitionStatus" />
    /// </summary>
    public string FormatedAcquisitionStatus { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.ConnectorName" />
    /// </summary>
    public string ConnectorName { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.AcquisitionDelayStatus" />
    /// </summary>
    public AcquisitionDelayStatus AcquisitionDelayStatus { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.DurationSinceLastValue" />
    /// </summary>
    public TimeSpan? DurationSinceLastValue { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.TimeOfLastValue" />
    /// </summary>
    public DateTime? TimeOfLastValue { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.Quantity" />
    /// </summary>
    public string Quantity { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.TimeSeriesFullName" />
    /// </summary>
    public string TimeSeriesFullName { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.AcquisitionStatus" />
    /// </summary>
    public AcquisitionStatus AcquisitionStatus { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EquipmentFailure" />
    /// </summary>
    public string EquipmentFailure { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EquipmentFailureStatus" />
    /// </summary>
    public AcquisitionEquipmentFailureStatus EquipmentFailureStatus { get; init; }

    /// <summary>
    /// <inheritdoc cref="AcquisitionModel.EquipmentBatteryLevel" />
    /// </summary>
    public double? EquipmentBatteryLevel { get; init; }
}
