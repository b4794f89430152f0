using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos
{
    /// <summary>
    /// Criteria allowing to filter monitoring acquisitions.
    /// </summary>
    public record class AcquisitionCriteriaDto
    {
        /// <summary>
        /// Hierarchy node identifier used to filter acquisitions.
        /// </summary>
        [BindProperty(Name = "node")]
        public string? HierarchyNodeId { get; init; }
    }
}
