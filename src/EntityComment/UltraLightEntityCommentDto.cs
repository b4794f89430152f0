/*
 * Minimal comment record holding only its id, a required entity id and an optional start and end
 * time.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public record UltraLightEntityCommentDto
{
    public Guid Id { get; init; }
    
    [Required]
    public Guid EntityId { get; init; }
    
    public DateTime? StartTime { get; init; }
    
    public DateTime? EndTime { get; init; }
}
