namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos
{
    /// <summary>
    /// Base for one export filter value; subclasses fix T: status DTO, bool for delay and quantity,
    /// string for type.
    /// </summary>
    public abstract record class AcquisitionExportFilterItemDto<T>
    {
        public T FilterValue { get; init; }
    }

    public record class AcquisitionStatusExportFilterItemDto : AcquisitionExportFilterItemDto<AcquisitionStatusDto>
    {
    }

    public record class AcquisitionDelayExportFilterItemDto : AcquisitionExportFilterItemDto<bool>
    {
    }

    public record class AcquisitionQuantityExportFilterItemDto : AcquisitionExportFilterItemDto<bool>
    {
    }

    public record class AcquisitionTypeExportFilterItemDto : AcquisitionExportFilterItemDto<string>
    {
    }
}
