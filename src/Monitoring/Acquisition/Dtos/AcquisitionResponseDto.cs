namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos
{
    /// <summary>
    /// Monitoring acquisition list response.
    /// </summary>
    public record class AcquisitionResponseDto
    {
        /// <summary>
        /// List of acquisition.
        /// </summary>
        public required IReadOnlyCollection<AcquisitionDto> Acquisitions { get; init; }
    }
}
