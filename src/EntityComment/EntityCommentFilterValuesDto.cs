/*
 * Immutable record of the values available for filtering comments: category and creator names,
 * last-author names and entity Guids.
 */
namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public record EntityCommentFilterValuesDto
{
    public IReadOnlyCollection<string> Categories { get; init; }
    
    public IReadOnlyCollection<Guid> EntitiesIds { get; init; }
    
    public IReadOnlyCollection<string> Creators { get; init; }
    
    public IReadOnlyCollection<string> LastAuthors { get; init; }
}
