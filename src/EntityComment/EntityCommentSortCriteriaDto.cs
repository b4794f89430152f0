/*
 * Immutable record that pairs one comment sort field with a boolean ascending flag.
 */
namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public record EntityCommentSortCriteriaDto
{
    public Lordetro.Em2s.Application.EntityComment.EntityCommentSortField Field { get; init; }
    
    public bool Ascending { get; init; }
}
