namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos;

/// <inheritdoc />
public record AcquisitionStatusExportFilterItemDto : AcquisitionExportFilterItemDto<Application.Monitoring.Acquisition.AcquisitionStatus>;
