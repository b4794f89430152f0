using Microsoft.AspNetCore.Mvc;

using Lordetro.Em2s.Application.Monitoring.Acquisition;

namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos
{
    /// <summary>
    /// Criteria allowing to export filterd acquisitions in a give format.
    /// </summary>
    public record class AcquisitionExportCriteriaDto : AcquisitionCriteriaDto
    {
        /// <summary>
        /// Format in which export the data.
        /// </summary>
        [BindProperty(Name = "$format")]
        public AcquisitionExportFormat Format { get; set; }

        /// <summary>
        /// Filters to apply on the exported acquisitions.
        /// </summary>
        [BindProperty]
        public AcquisitionExportFilterDto? Filters { get; set; }
    }
}
