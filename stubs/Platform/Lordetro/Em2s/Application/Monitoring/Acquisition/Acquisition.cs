// Stand-in for the missing platform: the acquisition monitoring contracts and models.
namespace Lordetro.Em2s.Application.Monitoring.Acquisition;

public enum AcquisitionStatus
{
    Unknown,
    Ok,
    Late,
    NoValue
}

public enum AcquisitionDelayStatus
{
    OnTime,
    Late,
    NoValue
}

public enum AcquisitionEquipmentFailureStatus
{
    None,
    Failure
}

public enum AcquisitionExportFormat
{
    Xlsx,
    Csv
}

public class AcquisitionCriteriaModel
{
    public Guid HierarchyNodeId { get; init; }
}

public class AcquisitionStatusExportFilterItem
{
    public AcquisitionStatus FilterValue { get; init; }
}

public class AcquisitionDelayExportFilterItem
{
    public AcquisitionDelayStatus FilterValue { get; init; }
}

public class AcquisitionQuantityExportFilterItem
{
    public string FilterValue { get; init; }
}

public class AcquisitionTypeExportFilterItem
{
    public string FilterValue { get; init; }
}

public class AcquisitionExportFilterModel
{
    public List<AcquisitionStatusExportFilterItem> StatusFilters { get; init; }

    public List<AcquisitionDelayExportFilterItem> DelayFilters { get; init; }

    public List<AcquisitionQuantityExportFilterItem> QuantityFilters { get; init; }

    public List<AcquisitionTypeExportFilterItem> TypeFilters { get; init; }
}

public class AcquisitionExportCriteriaModel : AcquisitionCriteriaModel
{
    public AcquisitionExportFormat Format { get; init; }

    public AcquisitionExportFilterModel Filters { get; init; }
}

public class AcquisitionModel
{
    public Guid EntityId { get; init; }

    public string EntityName { get; init; }

    public string EntityType { get; init; }

    public string EntityTypeDisplayName { get; init; }

    public string TimeSeriesName { get; init; }

    public string FormatedAcquisitionStatus { get; init; }

    public string ConnectorName { get; init; }

    public AcquisitionDelayStatus AcquisitionDelayStatus { get; init; }

    public TimeSpan? DurationSinceLastValue { get; init; }

    public DateTime? TimeOfLastValue { get; init; }

    public string Quantity { get; init; }

    public string TimeSeriesFullName { get; init; }

    public AcquisitionStatus AcquisitionStatus { get; init; }

    public string EquipmentFailure { get; init; }

    public AcquisitionEquipmentFailureStatus EquipmentFailureStatus { get; init; }

    public double? EquipmentBatteryLevel { get; init; }
}

public interface IAcquisitionService
{
    Task<IEnumerable<AcquisitionModel>> GetAcquisitionsAsync(AcquisitionCriteriaModel criteria, CancellationToken cancellationToken = default);

    /// <summary>Writes the file to the stream and returns its name.</summary>
    Task<string> ExportAcquisitionsAsync(Stream stream, AcquisitionExportCriteriaModel criteria, CancellationToken cancellationToken = default);
}
