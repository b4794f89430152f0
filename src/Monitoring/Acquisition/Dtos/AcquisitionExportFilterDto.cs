/*
 * Holds the four optional filter collections, by status, delay, quantity and type, that an export
 * criteria request carries in its Filters property.
 */
namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos
{
    public record class AcquisitionExportFilterDto
    {
        /// <summary>
        /// Each collection is nullable, so a request may leave any of them out.
        /// </summary>
        public IReadOnlyCollection<AcquisitionStatusExportFilterItemDto>? StatusFilters { get; set; }

        public IReadOnlyCollection<AcquisitionDelayExportFilterItemDto>? DelayFilters { get; set; }

        public IReadOnlyCollection<AcquisitionQuantityExportFilterItemDto>? QuantityFilters { get; set; }

        public IReadOnlyCollection<AcquisitionTypeExportFilterItemDto>? TypeFilters { get; set; }
    }
}
