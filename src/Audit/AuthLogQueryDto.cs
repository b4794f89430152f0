/*
 * Init-only record giving a query's start and end times, both marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Web.API.Audit;

public record AuthLogQueryDto
{
    [Required]
    public DateTime StartTime { get; init; }

    [Required]
    public DateTime EndTime { get; init; }
}
