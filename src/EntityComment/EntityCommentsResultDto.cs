/*
 * Immutable record that bundles a collection of comment DTOs, a total comment count and the filter
 * values record.
 */
namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public record EntityCommentsResultDto
{
    public IReadOnlyCollection<EntityCommentDto> Comments { get; init; }

    public int TotalNumberOfComments { get; init; }
    
    public EntityCommentFilterValuesDto FilterValues { get; init; }
}
